/*
 * Code-behind for the main window: it builds the XAML-defined content and lets the user drag the
 * window by pressing the mouse on its background panels or text.
 */
using System.Windows;
using System.Windows.Input;

namespace WifiNetworkSelector
{
    /// <summary>
    /// Логика взаимодействия для MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        private void StartDragMove(object sender, MouseButtonEventArgs e) //перетаскивание окна
        {
            var element = e.MouseDevice.Target;
            // Presses on any other element type, such as a Button, do not move the window.
            if (element is System.Windows.Controls.Border || element is System.Windows.Controls.Grid || element is System.Windows.Controls.TextBlock)
            {
                DragMove();
            }
        }
    }
}
