/*
 * Abstract view-model base for one wizard page. Its bindable flags raise PropertyChanged only when
 * a value actually changes. Navigation goes out through events: Back, Next and Retry raise
 * BackEvent, NextEvent and RetryEvent for whatever drives the wizard. The driver calls Start with
 * a cancellation token when the step becomes active, and may call Stop, which does nothing unless
 * a subclass overrides it. ForceNext ties several flags together so that a step can pass itself
 * automatically.
 */
using System;
using System.Threading;
using System.Windows;
using System.Windows.Controls;

namespace Zalrevel.Startup
{
    public abstract class WizardStep : WifiNetworkSelector.PropertyChangedBase
    {
        /// <summary>
        /// Only subclasses can set this, and the change raises no notification, so it should be set
        /// before the step is bound.
        /// </summary>
        public bool HasHeader
        {
            get
            {
                return hasHeader;
            }
            protected set
            {
                hasHeader = value;
            }
        }

        private WifiNetworkSelector.PropertyChangedBase header;

        /// <summary>
        /// Bindable header content, separate from HasHeader; setting the same instance again raises
        /// no notification.
        /// </summary>
        public WifiNetworkSelector.PropertyChangedBase Header
        {
            get { return this.header; }
            set
            {
                if (this.header == value)
                    return;
                this.header = value;
                NotifyPropertyChanged(() => Header);
            }
        }

        /// <summary>
        /// Read-only to bindings; subclasses change it through the protected field, which raises no
        /// notification.
        /// </summary>
        public bool ShowAppTitle
        {
            get
            {
                return this.showAppTitle;
            }
        }

        protected bool showAppTitle = false;

        private string title;

        public string Title
        {
            get { return this.title; }
            set
            {
                if (this.title == value)
                    return;
                this.title = value;
                NotifyPropertyChanged(() => Title);
            }
        }

        private bool isFinal = false;

        public bool IsFinal
        {
            get { return this.isFinal; }
            set
            {
                if (this.isFinal == value)
                    return;
                this.isFinal = value;
                NotifyPropertyChanged(() => IsFinal);
            }
        }


        // Make next be the Apply button, to indicate that we're actually going to do something,
        // NOT just finding or selecting something. Also, Apply actually has a keyboard Press
        // connected to it so that Enter == Apply.
        private bool isNextApply = false;

        public bool IsNextApply
        {
            get { return this.isNextApply; }
            set
            {
                if (this.isNextApply == value)
                    return;
                this.isNextApply = value;
                NotifyPropertyChanged(() => IsNextApply);
            }
        }

        public bool CanGoBack
        {
            get
            {
                return canGoBack;
            }
            set
            {
                if (canGoBack == value)
                    return;
                canGoBack = value;
                NotifyPropertyChanged(() => CanGoBack);
            }
        }

        private bool hasHeader = true;

        private bool canGoBack = true;

        private bool isReadyForNext = false;

        /// <summary>
        /// Raises the dedicated IsReadyForNextChanged event first, then the general notification,
        /// and only when the value changes.
        /// </summary>
        public bool IsReadyForNext
        {
            get { return this.isReadyForNext; }
            set
            {
                if (this.isReadyForNext == value)
                    return;
                this.isReadyForNext = value;
                if (IsReadyForNextChanged != null)
                    IsReadyForNextChanged(this);
                NotifyPropertyChanged(() => IsReadyForNext);
            }
        }

        private bool skipOnBack = false;

        public bool SkipOnBack
        {
            get { return this.skipOnBack; }
            set
            {
                if (this.skipOnBack == value)
                    return;
                this.skipOnBack = value;
                NotifyPropertyChanged(() => SkipOnBack);
            }
        }

        private bool forceNext = false;

        /// <summary>
        /// Turning this on also sets SkipOnBack and ContinueImmediately, so the step advances by
        /// itself and is passed over when going back. Turning it off leaves both of those flags as
        /// they are.
        /// </summary>
        public bool ForceNext
        {
            get { return this.forceNext; }
            set
            {
                if (this.forceNext == value)
                    return;
                this.forceNext = value;
                if (forceNext)
                {
                    SkipOnBack = true;
                    ContinueImmediately = true;
                }
                NotifyPropertyChanged(() => ForceNext);
            }
        }

        private object forceNextObject = null;

        /// <summary>
        /// Unlike the other properties, this one notifies on every set, even when the same object
        /// is assigned again.
        /// </summary>
        public object ForceNextObject
        {
            get { return this.forceNextObject; }
            set
            {
                this.forceNextObject = value;
                NotifyPropertyChanged(() => ForceNextObject);
            }
        }

        private bool continueImmediately = false;

        // Continue to next step without pressing "Next"
        public bool ContinueImmediately
        {
            get { return this.continueImmediately; }
            set
            {
                if (this.continueImmediately == value)
                    return;
                this.continueImmediately = value;
                NotifyPropertyChanged(() => ContinueImmediately);
            }
        }

        /// <summary>
        /// Raised by Back, Next and Retry. Each event is raised only if a handler is attached.
        /// </summary>
        public event Action<WizardStep> BackEvent;
        public event Action<WizardStep> NextEvent;
        public event Action<WizardStep> RetryEvent;
        public event Action<WizardStep> IsReadyForNextChanged;

        /// <summary>
        /// Subclasses set this with no change notification; ClearWizardMessage resets it to null.
        /// </summary>
        public WizardMessage WizardMessage { get; protected set; }

        public void ClearWizardMessage()
        {
            this.WizardMessage = null;
        }

        /// <summary>
        /// Called by the wizard driver to run the step's work. Implementations should observe the
        /// token so that the work can be abandoned.
        /// </summary>
        public abstract void Start(CancellationToken cancellationToken);

        /// <summary>
        /// Optional hook for subclasses; the base version does nothing.
        /// </summary>
        public virtual void Stop(StopMethod method)
        {
        }

        public void Back()
        {
            if (BackEvent != null)
                BackEvent(this);
        }

        /// <summary>
        /// Marks the step ready before raising NextEvent, so handlers and the IsReadyForNextChanged
        /// listeners already see IsReadyForNext as true.
        /// </summary>
        public void Next()
        {
            IsReadyForNext = true;
            if (NextEvent != null)
                NextEvent(this);
        }

        public void Retry()
        {
            if (RetryEvent != null)
                RetryEvent(this);
        }

        /// <summary>
        /// Lets a step refuse to be returned to when navigating back; by default every step allows
        /// it.
        /// </summary>
        public virtual bool AllowEnteringBackStep()
        {
            return true;
        }
    }
}
