/*
 * A WPF user control whose constructor only loads its markup-defined content through
 * InitializeComponent.
 */
namespace Zalrevel.Startup {

    /// <summary>
    /// WlanConnectView
    /// </summary>
    public partial class WlanConnectView : System.Windows.Controls.UserControl {

        public WlanConnectView() {
            InitializeComponent();
        }
    }
}
