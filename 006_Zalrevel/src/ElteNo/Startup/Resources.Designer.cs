namespace ElteNo.Startup {
    using System;
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        private static global::System.Resources.ResourceManager resourceMan;
        private static global::System.Globalization.CultureInfo resourceCulture;
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("WifiNetworkSelector.ElteNo.Startup.Resources", typeof(Resources).Assembly);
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
        internal static string AllFiles {
            get {
                return ResourceManager.GetString("AllFiles", resourceCulture);
            }
        }
        internal static string Apply {
            get {
                return ResourceManager.GetString("Apply", resourceCulture);
            }
        }
        internal static string BirthingPosition_Breech {
            get {
                return ResourceManager.GetString("BirthingPosition_Breech", resourceCulture);
            }
        }
        internal static string BirthingPosition_NoPosition {
            get {
                return ResourceManager.GetString("BirthingPosition_NoPosition", resourceCulture);
            }
        }
        internal static string BirthingPosition_OcciputAnterior {
            get {
                return ResourceManager.GetString("BirthingPosition_OcciputAnterior", resourceCulture);
            }
        }
        internal static string BirthingPosition_OcciputPosterior {
            get {
                return ResourceManager.GetString("BirthingPosition_OcciputPosterior", resourceCulture);
            }
        }
        internal static string BirthingPosition_ShoulderDystocia {
            get {
                return ResourceManager.GetString("BirthingPosition_ShoulderDystocia", resourceCulture);
            }
        }
        internal static string BonjourException {
            get {
                return ResourceManager.GetString("BonjourException", resourceCulture);
            }
        }
        internal static string BonjourFailedToStart {
            get {
                return ResourceManager.GetString("BonjourFailedToStart", resourceCulture);
            }
        }
        internal static string BonjourIsStopped {
            get {
                return ResourceManager.GetString("BonjourIsStopped", resourceCulture);
            }
        }
        internal static string BonjourNotInstalled {
            get {
                return ResourceManager.GetString("BonjourNotInstalled", resourceCulture);
            }
        }
        internal static string BonjourService {
            get {
                return ResourceManager.GetString("BonjourService", resourceCulture);
            }
        }
        internal static string ButtonIgnore {
            get {
                return ResourceManager.GetString("ButtonIgnore", resourceCulture);
            }
        }
        internal static string Cancel {
            get {
                return ResourceManager.GetString("Cancel", resourceCulture);
            }
        }
        internal static string CannotGoNextWhenProcessRunning {
            get {
                return ResourceManager.GetString("CannotGoNextWhenProcessRunning", resourceCulture);
            }
        }
        internal static string Close {
            get {
                return ResourceManager.GetString("Close", resourceCulture);
            }
        }
        internal static string CouldNotConnectToSimulator1 {
            get {
                return ResourceManager.GetString("CouldNotConnectToSimulator1", resourceCulture);
            }
        }
        internal static string DebriefingSystemBusy {
            get {
                return ResourceManager.GetString("DebriefingSystemBusy", resourceCulture);
            }
        }
        internal static string DebriefingSystemBusyTryToResetOrContinueWithoutDebriefingSupport {
            get {
                return ResourceManager.GetString("DebriefingSystemBusyTryToResetOrContinueWithoutDebriefingSupport", resourceCulture);
            }
        }
        internal static string DebriefingSystemCouldNotBeFound1 {
            get {
                return ResourceManager.GetString("DebriefingSystemCouldNotBeFound1", resourceCulture);
            }
        }
        internal static string DebriefingSystemMissingOrInUse {
            get {
                return ResourceManager.GetString("DebriefingSystemMissingOrInUse", resourceCulture);
            }
        }
        internal static string DebriefingSystemNotSelected {
            get {
                return ResourceManager.GetString("DebriefingSystemNotSelected", resourceCulture);
            }
        }
        internal static string DebriefingSystemReallyReset {
            get {
                return ResourceManager.GetString("DebriefingSystemReallyReset", resourceCulture);
            }
        }
        internal static string DebriefingSystemUnableToCommunicate {
            get {
                return ResourceManager.GetString("DebriefingSystemUnableToCommunicate", resourceCulture);
            }
        }
        internal static string DeliveryMethod_Automatic {
            get {
                return ResourceManager.GetString("DeliveryMethod_Automatic", resourceCulture);
            }
        }
        internal static string DeliveryMethod_Manual {
            get {
                return ResourceManager.GetString("DeliveryMethod_Manual", resourceCulture);
            }
        }
        internal static string DeviceType_LinkBox {
            get {
                return ResourceManager.GetString("DeviceType_LinkBox", resourceCulture);
            }
        }
        internal static string DeviceType_SimulationEngine {
            get {
                return ResourceManager.GetString("DeviceType_SimulationEngine", resourceCulture);
            }
        }
        internal static string Exception {
            get {
                return ResourceManager.GetString("Exception", resourceCulture);
            }
        }
        internal static string ExceptionOccurred {
            get {
                return ResourceManager.GetString("ExceptionOccurred", resourceCulture);
            }
        }
        internal static string FailedToConnectPleaseTryAgain {
            get {
                return ResourceManager.GetString("FailedToConnectPleaseTryAgain", resourceCulture);
            }
        }
        internal static string Format_RemoteLLEAPMustBeUpdated {
            get {
                return ResourceManager.GetString("Format_RemoteLLEAPMustBeUpdated", resourceCulture);
            }
        }
        internal static string FormatConsiderUpgradeDevice {
            get {
                return ResourceManager.GetString("FormatConsiderUpgradeDevice", resourceCulture);
            }
        }
        internal static string FormatUpgradeDeviceToConnect {
            get {
                return ResourceManager.GetString("FormatUpgradeDeviceToConnect", resourceCulture);
            }
        }
        internal static string Header_AddLLEAPLicense {
            get {
                return ResourceManager.GetString("Header_AddLLEAPLicense", resourceCulture);
            }
        }
        internal static string Header_CannotConnect {
            get {
                return ResourceManager.GetString("Header_CannotConnect", resourceCulture);
            }
        }
        internal static string Header_MustGetLicense {
            get {
                return ResourceManager.GetString("Header_MustGetLicense", resourceCulture);
            }
        }
        internal static string Header_MustUpgradeApp_Format {
            get {
                return ResourceManager.GetString("Header_MustUpgradeApp_Format", resourceCulture);
            }
        }
        internal static string Header_MustUpgradeDevice {
            get {
                return ResourceManager.GetString("Header_MustUpgradeDevice", resourceCulture);
            }
        }
        internal static string Header_MustUpgradeVirtualDevice {
            get {
                return ResourceManager.GetString("Header_MustUpgradeVirtualDevice", resourceCulture);
            }
        }
        internal static string LastSynchronized {
            get {
                return ResourceManager.GetString("LastSynchronized", resourceCulture);
            }
        }
        internal static string LegacyContentConverter_Continue {
            get {
                return ResourceManager.GetString("LegacyContentConverter_Continue", resourceCulture);
            }
        }
        internal static string LegacyContentConverter_LaunchConverter {
            get {
                return ResourceManager.GetString("LegacyContentConverter_LaunchConverter", resourceCulture);
            }
        }
        internal static string LegacyContentConverter_NotNow {
            get {
                return ResourceManager.GetString("LegacyContentConverter_NotNow", resourceCulture);
            }
        }
        internal static string LegacyContentConverter_RemindMe {
            get {
                return ResourceManager.GetString("LegacyContentConverter_RemindMe", resourceCulture);
            }
        }
        internal static string LegacyContentConverter_SimDesignerNotInstalledInfo {
            get {
                return ResourceManager.GetString("LegacyContentConverter_SimDesignerNotInstalledInfo", resourceCulture);
            }
        }
        internal static string License_Basic {
            get {
                return ResourceManager.GetString("License_Basic", resourceCulture);
            }
        }
        internal static string License_CannotConnectForOtherReason {
            get {
                return ResourceManager.GetString("License_CannotConnectForOtherReason", resourceCulture);
            }
        }
        internal static string License_ConnectingBasicLicense {
            get {
                return ResourceManager.GetString("License_ConnectingBasicLicense", resourceCulture);
            }
        }
        internal static string License_ConnectingToAPatientSimulator {
            get {
                return ResourceManager.GetString("License_ConnectingToAPatientSimulator", resourceCulture);
            }
        }
        internal static string License_ConnectingToARemoteSessionViewer {
            get {
                return ResourceManager.GetString("License_ConnectingToARemoteSessionViewer", resourceCulture);
            }
        }
        internal static string License_ConnectingToARemoteSimulationEngine {
            get {
                return ResourceManager.GetString("License_ConnectingToARemoteSimulationEngine", resourceCulture);
            }
        }
        internal static string License_ConnectingToASimPadLinkBox {
            get {
                return ResourceManager.GetString("License_ConnectingToASimPadLinkBox", resourceCulture);
            }
        }
        internal static string License_ConnectingToASimViewServer {
            get {
                return ResourceManager.GetString("License_ConnectingToASimViewServer", resourceCulture);
            }
        }
        internal static string License_ConnectingToThisTypeOfSimulator {
            get {
                return ResourceManager.GetString("License_ConnectingToThisTypeOfSimulator", resourceCulture);
            }
        }
        internal static string License_ConnectingToUnlic {
            get {
                return ResourceManager.GetString("License_ConnectingToUnlic", resourceCulture);
            }
        }
        internal static string License_ConnectingUnlicToLicSession {
            get {
                return ResourceManager.GetString("License_ConnectingUnlicToLicSession", resourceCulture);
            }
        }
        internal static string License_Full {
            get {
                return ResourceManager.GetString("License_Full", resourceCulture);
            }
        }
        internal static string License_HasBasicLicense {
            get {
                return ResourceManager.GetString("License_HasBasicLicense", resourceCulture);
            }
        }
        internal static string License_NoLicenseFound {
            get {
                return ResourceManager.GetString("License_NoLicenseFound", resourceCulture);
            }
        }
        internal static string License_None {
            get {
                return ResourceManager.GetString("License_None", resourceCulture);
            }
        }
        internal static string License_YouCurrentLicenseIs {
            get {
                return ResourceManager.GetString("License_YouCurrentLicenseIs", resourceCulture);
            }
        }
        internal static string LocalSessionViewer {
            get {
                return ResourceManager.GetString("LocalSessionViewer", resourceCulture);
            }
        }
        internal static string NetworkAddressNotResolved {
            get {
                return ResourceManager.GetString("NetworkAddressNotResolved", resourceCulture);
            }
        }
        internal static string Next {
            get {
                return ResourceManager.GetString("Next", resourceCulture);
            }
        }
        internal static string NoIPAddress {
            get {
                return ResourceManager.GetString("NoIPAddress", resourceCulture);
            }
        }
        internal static string NoManikinConnected {
            get {
                return ResourceManager.GetString("NoManikinConnected", resourceCulture);
            }
        }
        internal static string NotSynchronized {
            get {
                return ResourceManager.GetString("NotSynchronized", resourceCulture);
            }
        }
        internal static string OK {
            get {
                return ResourceManager.GetString("OK", resourceCulture);
            }
        }
        internal static string PatientSimulator {
            get {
                return ResourceManager.GetString("PatientSimulator", resourceCulture);
            }
        }
        internal static string PatientSimulatorNotReachable {
            get {
                return ResourceManager.GetString("PatientSimulatorNotReachable", resourceCulture);
            }
        }
        internal static string PingingTheSimulatorFailed {
            get {
                return ResourceManager.GetString("PingingTheSimulatorFailed", resourceCulture);
            }
        }
        internal static string ProfileFiles {
            get {
                return ResourceManager.GetString("ProfileFiles", resourceCulture);
            }
        }
        internal static string PulseChecked {
            get {
                return ResourceManager.GetString("PulseChecked", resourceCulture);
            }
        }
        internal static string ReselectProfile {
            get {
                return ResourceManager.GetString("ReselectProfile", resourceCulture);
            }
        }
        internal static string Reset {
            get {
                return ResourceManager.GetString("Reset", resourceCulture);
            }
        }
        internal static string ResetDebriefingSystemWarning {
            get {
                return ResourceManager.GetString("ResetDebriefingSystemWarning", resourceCulture);
            }
        }
        internal static string RunningInStartState {
            get {
                return ResourceManager.GetString("RunningInStartState", resourceCulture);
            }
        }
        internal static string RunningWasCanceled {
            get {
                return ResourceManager.GetString("RunningWasCanceled", resourceCulture);
            }
        }
        internal static string SelectNetwork_External_Button1 {
            get {
                return ResourceManager.GetString("SelectNetwork_External_Button1", resourceCulture);
            }
        }
        internal static string SelectNetwork_External_Message1 {
            get {
                return ResourceManager.GetString("SelectNetwork_External_Message1", resourceCulture);
            }
        }
        internal static string SelectNetwork_External_PleaseNote {
            get {
                return ResourceManager.GetString("SelectNetwork_External_PleaseNote", resourceCulture);
            }
        }
        internal static string SelectNetwork_External_Title {
            get {
                return ResourceManager.GetString("SelectNetwork_External_Title", resourceCulture);
            }
        }
        internal static string SelectNetwork_FailedToReach2 {
            get {
                return ResourceManager.GetString("SelectNetwork_FailedToReach2", resourceCulture);
            }
        }
        internal static string SelectNetwork_LinkBox_Button1 {
            get {
                return ResourceManager.GetString("SelectNetwork_LinkBox_Button1", resourceCulture);
            }
        }
        internal static string SelectNetwork_LinkBox_Message1 {
            get {
                return ResourceManager.GetString("SelectNetwork_LinkBox_Message1", resourceCulture);
            }
        }
        internal static string SelectNetwork_LinkBox_PleaseNote {
            get {
                return ResourceManager.GetString("SelectNetwork_LinkBox_PleaseNote", resourceCulture);
            }
        }
        internal static string SelectNetwork_LinkBox_Title {
            get {
                return ResourceManager.GetString("SelectNetwork_LinkBox_Title", resourceCulture);
            }
        }
        internal static string SelectNetwork_UnableToChangeNetworkConfiguration1 {
            get {
                return ResourceManager.GetString("SelectNetwork_UnableToChangeNetworkConfiguration1", resourceCulture);
            }
        }
        internal static string SessionViewer {
            get {
                return ResourceManager.GetString("SessionViewer", resourceCulture);
            }
        }
        internal static string SimPadLinkBox {
            get {
                return ResourceManager.GetString("SimPadLinkBox", resourceCulture);
            }
        }
        internal static string SimulationRunningStartedBy {
            get {
                return ResourceManager.GetString("SimulationRunningStartedBy", resourceCulture);
            }
        }
        internal static string Simulator_StandardizedPatient {
            get {
                return ResourceManager.GetString("Simulator_StandardizedPatient", resourceCulture);
            }
        }
        internal static string Simulator_Start {
            get {
                return ResourceManager.GetString("Simulator_Start", resourceCulture);
            }
        }
        internal static string Simulator_StartStandardizedPatient {
            get {
                return ResourceManager.GetString("Simulator_StartStandardizedPatient", resourceCulture);
            }
        }
        internal static string Simulator_StartTaskTrainer {
            get {
                return ResourceManager.GetString("Simulator_StartTaskTrainer", resourceCulture);
            }
        }
        internal static string Simulator_TaskTrainer {
            get {
                return ResourceManager.GetString("Simulator_TaskTrainer", resourceCulture);
            }
        }
        internal static string SimulatorCannotToDebriefingSystem {
            get {
                return ResourceManager.GetString("SimulatorCannotToDebriefingSystem", resourceCulture);
            }
        }
        internal static string SimulatorConnectedRestartNow {
            get {
                return ResourceManager.GetString("SimulatorConnectedRestartNow", resourceCulture);
            }
        }
        internal static string StartVirtual1 {
            get {
                return ResourceManager.GetString("StartVirtual1", resourceCulture);
            }
        }
        internal static string SubTitle_AddLicenseToConnect {
            get {
                return ResourceManager.GetString("SubTitle_AddLicenseToConnect", resourceCulture);
            }
        }
        internal static string SubTitle_ClickForInfo {
            get {
                return ResourceManager.GetString("SubTitle_ClickForInfo", resourceCulture);
            }
        }
        internal static string SubTitle_NoSimulatorConnectedToLinkbox {
            get {
                return ResourceManager.GetString("SubTitle_NoSimulatorConnectedToLinkbox", resourceCulture);
            }
        }
        internal static string SubTitle_PatientMonitorAlreadyConnected {
            get {
                return ResourceManager.GetString("SubTitle_PatientMonitorAlreadyConnected", resourceCulture);
            }
        }
        internal static string SubTitle_ReadyToStart {
            get {
                return ResourceManager.GetString("SubTitle_ReadyToStart", resourceCulture);
            }
        }
        internal static string SubTitle_VersionDiffersAppRequiresUpgrade_Format {
            get {
                return ResourceManager.GetString("SubTitle_VersionDiffersAppRequiresUpgrade_Format", resourceCulture);
            }
        }
        internal static string SubTitle_VersionDiffersSimRequiresUpgrade {
            get {
                return ResourceManager.GetString("SubTitle_VersionDiffersSimRequiresUpgrade", resourceCulture);
            }
        }
        internal static string Title_ApplicationVersion {
            get {
                return ResourceManager.GetString("Title_ApplicationVersion", resourceCulture);
            }
        }
        internal static string Title_LocalComputer {
            get {
                return ResourceManager.GetString("Title_LocalComputer", resourceCulture);
            }
        }
        internal static string Title_SimulatorVersion {
            get {
                return ResourceManager.GetString("Title_SimulatorVersion", resourceCulture);
            }
        }
        internal static string UnableToConnectToBonjourService {
            get {
                return ResourceManager.GetString("UnableToConnectToBonjourService", resourceCulture);
            }
        }
        internal static string UnableToConnectToDebriefing {
            get {
                return ResourceManager.GetString("UnableToConnectToDebriefing", resourceCulture);
            }
        }
        internal static string UnableToConnectToSimulator {
            get {
                return ResourceManager.GetString("UnableToConnectToSimulator", resourceCulture);
            }
        }
        internal static string UnableToStartScenario {
            get {
                return ResourceManager.GetString("UnableToStartScenario", resourceCulture);
            }
        }
        internal static string UsedBy {
            get {
                return ResourceManager.GetString("UsedBy", resourceCulture);
            }
        }
        internal static string Version {
            get {
                return ResourceManager.GetString("Version", resourceCulture);
            }
        }
        internal static string Virtual {
            get {
                return ResourceManager.GetString("Virtual", resourceCulture);
            }
        }
        internal static string VirtualManikinWillBeStartedOnLocalComputer {
            get {
                return ResourceManager.GetString("VirtualManikinWillBeStartedOnLocalComputer", resourceCulture);
            }
        }
        internal static string WaitingForManikinToAutoConnect {
            get {
                return ResourceManager.GetString("WaitingForManikinToAutoConnect", resourceCulture);
            }
        }
        internal static string WaitOnLocalAddress {
            get {
                return ResourceManager.GetString("WaitOnLocalAddress", resourceCulture);
            }
        }
        internal static string WaitOnRemoteAddress {
            get {
                return ResourceManager.GetString("WaitOnRemoteAddress", resourceCulture);
            }
        }
        internal static string Whoops_YouCannotDoThat {
            get {
                return ResourceManager.GetString("Whoops_YouCannotDoThat", resourceCulture);
            }
        }
        internal static string Wlan_Cancel {
            get {
                return ResourceManager.GetString("Wlan_Cancel", resourceCulture);
            }
        }
        internal static string Wlan_Connected {
            get {
                return ResourceManager.GetString("Wlan_Connected", resourceCulture);
            }
        }
        internal static string Wlan_ConnectionIsTakingLongerThanUsual {
            get {
                return ResourceManager.GetString("Wlan_ConnectionIsTakingLongerThanUsual", resourceCulture);
            }
        }
        internal static string Wlan_HiddenNetwork {
            get {
                return ResourceManager.GetString("Wlan_HiddenNetwork", resourceCulture);
            }
        }
        internal static string Wlan_InfoChannel {
            get {
                return ResourceManager.GetString("Wlan_InfoChannel", resourceCulture);
            }
        }
        internal static string Wlan_InfoConnected {
            get {
                return ResourceManager.GetString("Wlan_InfoConnected", resourceCulture);
            }
        }
        internal static string Wlan_InfoHasProfile {
            get {
                return ResourceManager.GetString("Wlan_InfoHasProfile", resourceCulture);
            }
        }
        internal static string Wlan_InfoName {
            get {
                return ResourceManager.GetString("Wlan_InfoName", resourceCulture);
            }
        }
        internal static string Wlan_NoAdapterFound {
            get {
                return ResourceManager.GetString("Wlan_NoAdapterFound", resourceCulture);
            }
        }
        internal static string Wlan_NoZalrevelNetworksFound {
            get {
                return ResourceManager.GetString("Wlan_NoZalrevelNetworksFound", resourceCulture);
            }
        }
        internal static string Wlan_NoName {
            get {
                return ResourceManager.GetString("Wlan_NoName", resourceCulture);
            }
        }
        internal static string Wlan_NoNetworksFound {
            get {
                return ResourceManager.GetString("Wlan_NoNetworksFound", resourceCulture);
            }
        }
        internal static string Wlan_NotAllowedToConnect2 {
            get {
                return ResourceManager.GetString("Wlan_NotAllowedToConnect2", resourceCulture);
            }
        }
        internal static string Wlan_TryAgain {
            get {
                return ResourceManager.GetString("Wlan_TryAgain", resourceCulture);
            }
        }
        internal static string Wlan_UnableToConnectToNetwork {
            get {
                return ResourceManager.GetString("Wlan_UnableToConnectToNetwork", resourceCulture);
            }
        }
        internal static string Wlan_VerifyingAndConnectingTo1 {
            get {
                return ResourceManager.GetString("Wlan_VerifyingAndConnectingTo1", resourceCulture);
            }
        }
        internal static string Wlan_VerifyingAndConnectUsingDefaultPasswordTo1 {
            get {
                return ResourceManager.GetString("Wlan_VerifyingAndConnectUsingDefaultPasswordTo1", resourceCulture);
            }
        }
        internal static string Wlan_WlanAvailability_GeneralError {
            get {
                return ResourceManager.GetString("Wlan_WlanAvailability_GeneralError", resourceCulture);
            }
        }
        internal static string Wlan_WlanAvailability_PoweredDown {
            get {
                return ResourceManager.GetString("Wlan_WlanAvailability_PoweredDown", resourceCulture);
            }
        }
        internal static string Wlan_WlanAvailability_ServiceNotStarted {
            get {
                return ResourceManager.GetString("Wlan_WlanAvailability_ServiceNotStarted", resourceCulture);
            }
        }
        internal static string YouHaveAnUnActivatedLicense1 {
            get {
                return ResourceManager.GetString("YouHaveAnUnActivatedLicense1", resourceCulture);
            }
        }
    }
}
