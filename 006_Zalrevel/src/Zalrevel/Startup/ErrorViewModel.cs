/*
 * Wizard step that shows an error message with a longer details text and is ready to continue as
 * soon as it starts.
 */
using System;
using System.Windows;

namespace Zalrevel.Startup
{
    internal class ErrorViewModel : WizardStep
    {
        private string message;
        private string details;

        public string Message
        {
            get { return message; }
        }
        public string Details
        {
            get { return details; }
        }

        public ErrorViewModel(Exception ex, string message, string details)
        {
            HasHeader = false;
            this.message = message;
            // Details joins the message, the optional details, the log file path and the exception
            // text, separated by blank lines; a null details or exception is left out.
            this.details = message +
                (details != null ? "\n\n" + details : "") +
                string.Format("\n\nPlease see the log file for more details: '{0}'", Log.FilePath) +
                (ex != null ? "\n\n" + ex.ToString() : "")
                ;

        }

        public override void Start(System.Threading.CancellationToken token)
        {
            IsReadyForNext = true;
        }
    }
}
