/*
 * Shows a modal message with a title, two text lines, an optional icon and up to three buttons,
 * binding its XAML to itself. It reports which button closed it as a zero-based index in
 * ButtonResult.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Interop;
using System.Drawing;

namespace WifiNetworkSelector
{
    /// <summary>
    /// Interaction logic for CustomDialog.xaml
    /// </summary>
    public partial class CustomDialog : Window
    {
        List<String> buttons = new List<string>();
        private Icon _sysIcon;

        public CustomDialog()
        {
            this.InitializeComponent();
            // -1 stays as the result when the window closes without a matching button click.
            this.ButtonResult = -1;
            this.DataContext = this;
            this.Width = 200;
            this.Height = 300;
        }

        public List<String> Buttons
        {
           get
            {
                return buttons;
            }
        }

        public string Text { get; set; }
        public string Text2 { get; set; }

        /// <summary>
        ///  0 for 1st button,      1 for 2nd button,      2 for 3rd button
        /// </summary>
        public int ButtonResult { get; set; }

        /// <summary>
        /// Null labels are skipped, so indices follow only the buttons given: with button1 and
        /// button3 set and button2 null, button3 reports index 1.
        /// </summary>
        public CustomDialog(string title, string text, string text2, string button1, string button2 = null, string button3 = null, double aWidth = 300, double aHeight = 200, Icon customIcon = null) : this()
        {
            if (button1 != null)
                buttons.Add(button1);

            if (button2 != null)
                buttons.Add(button2);

            if (button3 != null)
                buttons.Add(button3);

            this.Title = title;
            this.Text = text;
            this.Text2 = text2;
            this.Width = aWidth;
            this.Height = aHeight;
            WindowStartupLocation = System.Windows.WindowStartupLocation.CenterScreen;
            _sysIcon = customIcon;
        }

      

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            //catch a button click and its index
            int index = 0;
            foreach (var item in buttons)
            {
                // Buttons are matched by label text, so with duplicate labels the first one's
                // index wins. If nothing matches, ButtonResult stays -1, DialogResult is left
                // unset, and the window still closes.
                if (item == (sender as Button).Content.ToString())
                {
                    this.ButtonResult = index;
                    this.DialogResult = true;
                    break;
                }
                else
                {
                    index += 1;// not this button, advance to next one
                }
            }
            //close the dialog
            this.Close();
        }

        public BitmapSource IconImage
        {
            get
            {
                if (_sysIcon == null)
                    return null;
                // Converts the icon's native handle into a new WPF bitmap at the icon's own size
                // on each read.
                return Imaging.CreateBitmapSourceFromHIcon(_sysIcon.Handle, System.Windows.Int32Rect.Empty, System.Windows.Media.Imaging.BitmapSizeOptions.FromEmptyOptions());
            }
        }
   }
}
