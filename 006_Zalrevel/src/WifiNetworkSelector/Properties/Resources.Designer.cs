namespace WifiNetworkSelector.Properties {
    using System;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WifiNetworkSelector.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        internal static string Boolean_False {
            get {
                return ResourceManager.GetString("Boolean_False", resourceCulture);
            }
        }
        internal static string Boolean_True {
            get {
                return ResourceManager.GetString("Boolean_True", resourceCulture);
            }
        }
        internal static string Detected5GHzWarningText {
            get {
                return ResourceManager.GetString("Detected5GHzWarningText", resourceCulture);
            }
        }
        internal static string Detected5GHzWarningTitle {
            get {
                return ResourceManager.GetString("Detected5GHzWarningTitle", resourceCulture);
            }
        }
        internal static string Force2GHzOffText {
            get {
                return ResourceManager.GetString("Force2GHzOffText", resourceCulture);
            }
        }
        internal static string Force2GHzOnText {
            get {
                return ResourceManager.GetString("Force2GHzOnText", resourceCulture);
            }
        }
        internal static string Force2GHzTitle {
            get {
                return ResourceManager.GetString("Force2GHzTitle", resourceCulture);
            }
        }
        internal static string HostedNetworkListItemSubTitle {
            get {
                return ResourceManager.GetString("HostedNetworkListItemSubTitle", resourceCulture);
            }
        }
        internal static string HostedNetworkListItemTip {
            get {
                return ResourceManager.GetString("HostedNetworkListItemTip", resourceCulture);
            }
        }
        internal static string HostedNetworkListItemTypeDescription {
            get {
                return ResourceManager.GetString("HostedNetworkListItemTypeDescription", resourceCulture);
            }
        }
        internal static string HostedNetworkStatus_Active {
            get {
                return ResourceManager.GetString("HostedNetworkStatus_Active", resourceCulture);
            }
        }
        internal static string HostedNetworkStatus_Idle {
            get {
                return ResourceManager.GetString("HostedNetworkStatus_Idle", resourceCulture);
            }
        }
        internal static string HostedNetworkStatus_Starting {
            get {
                return ResourceManager.GetString("HostedNetworkStatus_Starting", resourceCulture);
            }
        }
        internal static string HostedNetworkStatus_Stopping {
            get {
                return ResourceManager.GetString("HostedNetworkStatus_Stopping", resourceCulture);
            }
        }
        internal static string HostedNetworkStatus_Unavailable {
            get {
                return ResourceManager.GetString("HostedNetworkStatus_Unavailable", resourceCulture);
            }
        }
        internal static string NetworkPatch_ConnectFail_v2 {
            get {
                return ResourceManager.GetString("NetworkPatch_ConnectFail_v2", resourceCulture);
            }
        }
        internal static string NetworkPatch_DowngradeText {
            get {
                return ResourceManager.GetString("NetworkPatch_DowngradeText", resourceCulture);
            }
        }
        internal static string NetworkPatch_NoButton {
            get {
                return ResourceManager.GetString("NetworkPatch_NoButton", resourceCulture);
            }
        }
        internal static string NetworkPatch_Text2 {
            get {
                return ResourceManager.GetString("NetworkPatch_Text2", resourceCulture);
            }
        }
        internal static string NetworkPatch_Title_v3 {
            get {
                return ResourceManager.GetString("NetworkPatch_Title_v3", resourceCulture);
            }
        }
        internal static string NetworkPatch_YesButton {
            get {
                return ResourceManager.GetString("NetworkPatch_YesButton", resourceCulture);
            }
        }
        internal static string Notify_ChangedWifiFailFormat {
            get {
                return ResourceManager.GetString("Notify_ChangedWifiFailFormat", resourceCulture);
            }
        }
        internal static string Notify_ChangedWifiOKFormat {
            get {
                return ResourceManager.GetString("Notify_ChangedWifiOKFormat", resourceCulture);
            }
        }
        internal static string Notify_ClickToOpen {
            get {
                return ResourceManager.GetString("Notify_ClickToOpen", resourceCulture);
            }
        }
        internal static string Notify_FailedRemovedLinkboxIP {
            get {
                return ResourceManager.GetString("Notify_FailedRemovedLinkboxIP", resourceCulture);
            }
        }
        internal static string Notify_GenericTitle {
            get {
                return ResourceManager.GetString("Notify_GenericTitle", resourceCulture);
            }
        }
        internal static string Notify_RemovedLinkboxIP {
            get {
                return ResourceManager.GetString("Notify_RemovedLinkboxIP", resourceCulture);
            }
        }
        internal static string Notify_WifiNotFound {
            get {
                return ResourceManager.GetString("Notify_WifiNotFound", resourceCulture);
            }
        }
        internal static string Status_Starting {
            get {
                return ResourceManager.GetString("Status_Starting", resourceCulture);
            }
        }
        internal static string Status_Stopping {
            get {
                return ResourceManager.GetString("Status_Stopping", resourceCulture);
            }
        }
        internal static System.Drawing.Bitmap Image_WifiSelect_Error {
            get {
                object obj = ResourceManager.GetObject("Image_WifiSelect_Error", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        internal static System.Drawing.Bitmap Image_WifiSelect_OK {
            get {
                object obj = ResourceManager.GetObject("Image_WifiSelect_OK", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
    }
}
