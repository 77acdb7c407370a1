/*
 * Wizard step that shows a titled message with details and a single button, and exposes the
 * referring step and an arbitrary data object unchanged. It logs the message on start, is ready at
 * once, and advances when the button's command runs.
 */
using System.Windows;
using System.Windows.Input;

namespace Zalrevel.Startup
{
	//
    // View Model
	//
    internal class QuestionViewModel : WizardStep
    {
        private WizardStep referer;
        private string title;
        private string message;
        private string details;
        private string button;
        private object data;

        public WizardStep Referer
        {
            get { return referer; }
        }
        public string Title 
        {
            get { return title; }
        }
        public string Message
        {
            get { return message; }
        }
        public string Details 
        {
            get { return details; }
        }
        public string Button
        {
            get { return button; }
        }
        public object Data
        {
            get { return data; }
        }

        public QuestionViewModel(WizardStep referer, object data, string title, string message, string details, string button)
        {
            CanGoBack = true;
            SkipOnBack = true;
            this.referer = referer;
            this.data = data;
            this.title = title;
            this.message = message;
            this.details = details;
            this.button = button;
        }

        public override void Start(System.Threading.CancellationToken token)
        {
            // Logs both message and details every time the step starts.
            Log.Info("Message to user: {0} - {1}", message, details);
            IsReadyForNext = true;
        }

        void Ok()
        {
            Next();
        }

        public ICommand OkCommand
        {
            // Each read builds a new RelayCommand whose execution calls Next through Ok; the
            // command parameter is ignored.
            get { return new RelayCommand(o => Ok()); }
        }
    }
}
