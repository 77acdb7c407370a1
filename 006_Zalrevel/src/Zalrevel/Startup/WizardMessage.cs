/*
 * Read-only bundle of a step's message text, optional details, image name and auxiliary string.
 * The fields are set once through the constructor, with defaults of null details and empty image
 * and aux.
 */
namespace Zalrevel.Startup
{
    public class WizardMessage
    {
        public string Image { get; private set; }
        public string Message { get; private set; }
        public string Details { get; private set; }
        public string Aux { get; private set; }

        public WizardMessage(string message, 
            string details = null,
            string image = "",
            string aux = "")
        {
            this.Message = message;
            this.Details = details;
            this.Image = image;
            this.Aux = aux;
        }
    }
}
