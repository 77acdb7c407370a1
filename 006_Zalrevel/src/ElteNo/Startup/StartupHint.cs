/*
 * Holds one startup hint's text and whether it shows. A saved false choice for that text hides it
 * from the start. The close command hides it for this session, or for good when SkipThis is set.
 */
namespace ElteNo.Startup
{
    class StartupHint : Zalrevel.Startup.NotifyPropertyChangedBase
    {
        public StartupHint(string aHint)
        {
            Hint = aHint;
            // The saved choice is keyed by the hint text, and null means nothing was saved, so
            // only an explicit false hides the hint.
            var state = Zalrevel.Startup.DisableableMessage.GetChoice(Hint);
            if (state != null)
            {
                if (state == false)
                    _userHidden = true;
            }
        }
        private bool _userHidden = false;
        

        private string _hint = "";
        public string Hint { get { return _hint; } set { _hint = value; NotifyPropertyChanged(() => Hint); } }

        private bool _showHint = true;
        /// <summary>
        /// Visible only while the bindable flag is true and the user has not closed the hint, so
        /// setting ShowHint to true cannot undo a close.
        /// </summary>
        public bool ShowHint { get { return _showHint && !_userHidden; } set { _showHint = value;  NotifyPropertyChanged(() => ShowHint); } }

        private bool _skipThis = false;
        public bool SkipThis { get { return _skipThis; } set { _skipThis = value; NotifyPropertyChanged(() => SkipThis); } }

        private void UserCloseHint()
        {
            _userHidden = true;
            if (SkipThis)
                Zalrevel.Startup.DisableableMessage.SaveChoice(Hint, false);
            NotifyPropertyChanged(() => ShowHint);
        }

        public System.Windows.Input.ICommand CloseHintCommand
        {
            get { return new Zalrevel.Startup.RelayCommand((o) => UserCloseHint()); }
        }
    }
}
