/*
 * A view model for a message box whose answer can be remembered. The constructor reads any stored
 * answer for its uniqueId, and IsDisabled reports whether one exists. The OK and Cancel commands
 * both end in Close, which stores the answer when IsSaveChoice is set and then calls the
 * RequestClose callback. Every property setter returns early on an equal value, so change
 * notifications fire only on real changes. Icon and IconImageSource share a cached image that is
 * rebuilt lazily after Icon changes.
 */
using System;
using System.CodeDom.Compiler;
using System.Drawing;
using System.Windows.Input;
using Zalrevel.Startup;
using ElteNo.Properties;
using WifiNetworkSelector;

namespace ElteNo
{
    internal class DisableableMessageImpl : PropertyChangedBase, IDisableableMessage
    {
        /// <summary>
        /// Key under which this message's answer is read and saved through
        /// DisableableMessage.GetChoice and SaveChoice.
        /// </summary>
        private readonly string uniqueId;
        private const string SettingsId = "DisableableMessage_";
        private bool? lastChoice;

        /// <summary>
        /// Wipes the whole DisableableMessage setting at once, not one uniqueId's entry, and then
        /// persists the change with Save.
        /// </summary>
        public static void ClearAllChoices()
        {
            ElteNoSettings.Default.DisableableMessage = null;
            ElteNoSettings.Default.Save();
        }

        public DisableableMessageImpl(string uniqueId)
        {
            this.uniqueId = uniqueId;
            // The stored answer is read only here, so LastChoice and IsDisabled keep the state
            // from construction time even after Close saves a new answer.
            lastChoice = DisableableMessage.GetChoice(uniqueId);
        }

        public bool? LastChoice
        {
            get { return lastChoice; }
        }

        /// <summary>
        /// This constructor skips the settings lookup, so lastChoice stays null and IsDisabled is
        /// false.
        /// </summary>
        public DisableableMessageImpl()
        {
            uniqueId = "designmode";
        }

        private System.Windows.Media.Imaging.BitmapImage iconImageSource;

        public System.Windows.Media.Imaging.BitmapImage IconImageSource
        {
            get
            {
                // The image is built on first read and kept until the Icon setter clears it.
                if (iconImageSource == null)
                {
                    iconImageSource = FromIcon(icon);
                }
                return iconImageSource;
            }
        }

        private static System.Windows.Media.Imaging.BitmapImage FromIcon(Icon icon)
        {
            // The icon is rendered as PNG into memory, and that stream becomes the BitmapImage
            // source.
            var ms = new System.IO.MemoryStream();
            using (var bitmap = icon.ToBitmap())
            {
                bitmap.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            }
            // Save leaves the stream position at its end, so without rewinding EndInit would find
            // no data to decode.
            ms.Position = 0;
            var bitmapImage = new System.Windows.Media.Imaging.BitmapImage();

            bitmapImage.BeginInit();
            bitmapImage.StreamSource = ms;
            bitmapImage.EndInit();
            return bitmapImage;
        }

        private Icon icon = SystemIcons.Question;

        public Icon Icon
        {
            get { return icon; }
            set
            {
                if (icon == value)
                {
                    return;
                }
                icon = value;
                // Clearing the cache makes the next IconImageSource read rebuild the image from
                // the new icon. Both notifications are raised so bindings to either property
                // refresh.
                iconImageSource = null;
                NotifyPropertyChanged(() => Icon);
                NotifyPropertyChanged(() => IconImageSource);
            }
        }

        private string message;

        public string Message
        {
            get { return message; }
            set
            {
                if (message == value)
                {
                    return;
                }
                message = value;
                NotifyPropertyChanged(() => Message);
            }
        }

        private string title;

        public string Title
        {
            get { return title; }
            set
            {
                if (title == value)
                {
                    return;
                }
                title = value;
                NotifyPropertyChanged(() => Title);
            }
        }

        private bool isSaveChoice;

        public bool IsSaveChoice
        {
            get { return isSaveChoice; }
            set
            {
                if (isSaveChoice == value)
                {
                    return;
                }
                isSaveChoice = value;
                NotifyPropertyChanged(() => IsSaveChoice);
            }
        }

        private string saveChoiceText = WifiNetworkSelector.Properties.Resources.DisableableMessage_SaveChoice;

        public string SaveChoiceText
        {
            get { return saveChoiceText; }
            set
            {
                if (saveChoiceText == value)
                {
                    return;
                }
                saveChoiceText = value;
                NotifyPropertyChanged(() => SaveChoiceText);
            }
        }

        private string okText = WifiNetworkSelector.Properties.Resources.DisableableMessage_Ok;

        public string OkText
        {
            get { return okText; }
            set
            {
                if (okText == value)
                {
                    return;
                }
                okText = value;
                NotifyPropertyChanged(() => OkText);
            }
        }

        private string cancelText = WifiNetworkSelector.Properties.Resources.DisableableMessage_Cancel;

        public string CancelText
        {
            get { return cancelText; }
            set
            {
                if (cancelText == value)
                {
                    return;
                }
                cancelText = value;
                NotifyPropertyChanged(() => CancelText);
            }
        }

        private bool enableCancel = true;

        public bool EnableCancel
        {
            get { return enableCancel; }
            set
            {
                if (enableCancel == value)
                {
                    return;
                }
                enableCancel = value;
                NotifyPropertyChanged(() => EnableCancel);
            }
        }

        /// <summary>
        /// Set by whatever hosts the dialog. It receives true for OK and false for Cancel, and if
        /// it is null, Close only stores the answer.
        /// </summary>
        public Action<bool> RequestClose { get; set; }

        /// <summary>
        /// The answer is stored before the callback runs. For example, with IsSaveChoice true,
        /// Cancel calls SaveChoice(uniqueId, false) and then RequestClose(false).
        /// </summary>
        private void Close(bool result)
        {
            if (IsSaveChoice)
            {
                DisableableMessage.SaveChoice(uniqueId, result);
            }
            if (RequestClose != null)
            {
                RequestClose(result);
            }
        }

        /// <summary>
        /// Close(true) also calls SaveChoice when IsSaveChoice is set.
        /// </summary>
        private void Ok()
        {
            if (IsSaveChoice)
            {
                DisableableMessage.SaveChoice(uniqueId, true);
            }
            Close(true);
        }

        private void Cancel()
        {
            Close(false);
        }

        private RelayCommand okCommand;

        public ICommand OkCommand
        {
            get
            {
                if (okCommand == null)
                {
                    // The command is created on first access and reused afterwards, and its
                    // parameter is ignored.
                    okCommand = new RelayCommand(p =>
                    {
                        Ok();
                    });
                }
                return okCommand;
            }
        }

        private RelayCommand cancelCommand;

        public ICommand CancelCommand
        {
            get
            {
                if (cancelCommand == null)
                {
                    cancelCommand = new RelayCommand(p =>
                    {
                        Cancel();
                    });
                }
                return cancelCommand;
            }
        }

        /// <summary>
        /// Passes this instance to DisableableMessage.ShowDialog and returns its nullable result
        /// unchanged.
        /// </summary>
        public bool? ShowDialog()
        {
            return DisableableMessage.ShowDialog(this);
        }

        public bool IsDisabled
        {
            // Any stored answer counts, so a saved Cancel (false) disables the message just as a
            // saved OK (true) does.
            get { return LastChoice.HasValue; }
        }
    }
}
