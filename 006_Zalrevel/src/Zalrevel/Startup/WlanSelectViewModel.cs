namespace Zalrevel.Startup
{
    /// <summary>
    /// The network selection step: the ad hoc warning dialog it shows while open, which the driver
    /// replacement closes.
    /// </summary>
    class WlanSelectViewModel
    {
        public static WifiNetworkSelector.CustomDialog AdHocWarningDialog { get; set; }
    }
}
