// Stand-in for the Remote Desktop control's interop types (MSTSCLib): the members that
// VMConnect uses.
namespace MSTSCLib
{
    public interface IMsRdpClientNonScriptable7
    {
        bool EnableCredSspSupport { get; set; }
        bool NegotiateSecurityLayer { get; set; }
        string ClearTextPassword { set; }
    }

    public interface IMsRdpExtendedSettings
    {
        void set_Property(string bstrPropertyName, ref object pValue);
    }

    public enum ControlReconnectStatus
    {
        controlReconnectStarted = 0,
        controlReconnectBlocked = 1
    }

    public enum AutoReconnectContinueState
    {
        autoReconnectContinueAutomatic = 0,
        autoReconnectContinueStop = 1,
        autoReconnectContinueManual = 2
    }

    /// <summary>The settings that AdvancedSettings2 to AdvancedSettings9 give, all on one object.</summary>
    public class MsRdpClientAdvancedSettings
    {
        public int RDPPort { get; set; } = 3389;
        public uint AuthenticationLevel { get; set; }
        public string PCB { get; set; }
        public bool RelativeMouseMode { get; set; }
        public bool SmartSizing { get; set; }
        public bool ConnectionBarShowMinimizeButton { get; set; }
        public bool ConnectionBarShowPinButton { get; set; }
        public bool ConnectionBarShowRestoreButton { get; set; }
        public bool ConnectToServerConsole { get; set; }
        public string AuthenticationServiceClass { get; set; }
        public bool RedirectClipboard { get; set; }
        public int EnableWindowsKey { get; set; }
        public bool DisplayConnectionBar { get; set; }
        public int Compress { get; set; }
        public int PerformanceFlags { get; set; }
        public uint NetworkConnectionType { get; set; }
        public bool EnableAutoReconnect { get; set; }
        public int MaxReconnectAttempts { get; set; }
        public bool BandwidthDetection { get; set; }
        public bool EnableCredSspSupport { get; set; }
        public bool RedirectDevices { get; set; }
        public bool RedirectDirectX { get; set; }
        public bool RedirectDrives { get; set; }
        public int DisableRdpdr { get; set; }
        // The stand-in never reconnects by itself.
        public bool CanAutoReconnect { get { return false; } }
    }
}
