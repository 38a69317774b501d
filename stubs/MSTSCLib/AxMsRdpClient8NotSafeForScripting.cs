// Stand-in for the Remote Desktop ActiveX control (AxMSTSCLib), which needs COM: the members that
// VMConnect uses. Connect opens a TCP connection to Server at AdvancedSettings2.RDPPort and sends
// one line with the PCB, domain\user and password; the control then paints one line naming the
// connection. The peer closing the connection is a lost connection (reason 2308).
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using MSTSCLib;

namespace AxMSTSCLib
{
    public delegate void IMsTscAxEvents_OnDisconnectedEventHandler(object sender, IMsTscAxEvents_OnDisconnectedEvent e);
    public delegate void IMsTscAxEvents_OnFatalErrorEventHandler(object sender, IMsTscAxEvents_OnFatalErrorEvent e);
    public delegate void IMsTscAxEvents_OnWarningEventHandler(object sender, IMsTscAxEvents_OnWarningEvent e);
    public delegate void IMsTscAxEvents_OnRemoteDesktopSizeChangeEventHandler(object sender, IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e);
    public delegate AutoReconnectContinueState IMsTscAxEvents_OnAutoReconnectingEventHandler(object sender, IMsTscAxEvents_OnAutoReconnectingEvent e);
    public delegate void IMsTscAxEvents_OnLogonErrorEventHandler(object sender, IMsTscAxEvents_OnLogonErrorEvent e);
    public delegate void IMsTscAxEvents_OnServiceMessageReceivedEventHandler(object sender, IMsTscAxEvents_OnServiceMessageReceivedEvent e);
    public delegate void IMsTscAxEvents_OnNetworkStatusChangedEventHandler(object sender, IMsTscAxEvents_OnNetworkStatusChangedEvent e);
    public delegate void IMsTscAxEvents_OnAutoReconnecting2EventHandler(object sender, IMsTscAxEvents_OnAutoReconnecting2Event e);

    public class IMsTscAxEvents_OnDisconnectedEvent
    {
        public int discReason;
        public IMsTscAxEvents_OnDisconnectedEvent(int discReason) { this.discReason = discReason; }
    }

    public class IMsTscAxEvents_OnFatalErrorEvent { public int errorCode; }
    public class IMsTscAxEvents_OnWarningEvent { public int warningCode; }
    public class IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent { public int width; public int height; }
    public class IMsTscAxEvents_OnAutoReconnectingEvent { public int disconnectReason; public int attemptCount; }
    public class IMsTscAxEvents_OnLogonErrorEvent { public int lError; }
    public class IMsTscAxEvents_OnServiceMessageReceivedEvent { public string serviceMessage; }
    public class IMsTscAxEvents_OnNetworkStatusChangedEvent { public uint qualityLevel; public int bandwidth; public int rtt; }
    public class IMsTscAxEvents_OnAutoReconnecting2Event { public int disconnectReason; public bool networkAvailable; public int attemptCount; public int maxAttemptCount; }

    public class AxMsRdpClient8NotSafeForScripting : Control, ISupportInitialize, IMsRdpClientNonScriptable7, IMsRdpExtendedSettings
    {
        private const int DiscReasonConnectFailed = 516;
        private const int DiscReasonConnectionLost = 2308;

        private readonly MsRdpClientAdvancedSettings settings = new MsRdpClientAdvancedSettings();
        private TcpClient client;
        private SynchronizationContext uiContext;
        private string password;
        private bool fullScreen;

        public event EventHandler OnConnecting;
        public event EventHandler OnConnected;
        public event IMsTscAxEvents_OnDisconnectedEventHandler OnDisconnected;
        public event EventHandler OnEnterFullScreenMode;
        public event EventHandler OnLeaveFullScreenMode;
        public event IMsTscAxEvents_OnFatalErrorEventHandler OnFatalError;
        public event IMsTscAxEvents_OnWarningEventHandler OnWarning;
        public event IMsTscAxEvents_OnRemoteDesktopSizeChangeEventHandler OnRemoteDesktopSizeChange;
        public event EventHandler OnIdleTimeoutNotification;
        public event IMsTscAxEvents_OnAutoReconnectingEventHandler OnAutoReconnecting;
        public event EventHandler OnAuthenticationWarningDisplayed;
        public event EventHandler OnAuthenticationWarningDismissed;
        public event IMsTscAxEvents_OnLogonErrorEventHandler OnLogonError;
        public event IMsTscAxEvents_OnServiceMessageReceivedEventHandler OnServiceMessageReceived;
        public event IMsTscAxEvents_OnNetworkStatusChangedEventHandler OnNetworkStatusChanged;
        public event EventHandler OnAutoReconnected;
        public event IMsTscAxEvents_OnAutoReconnecting2EventHandler OnAutoReconnecting2;

        public AxHost.State OcxState { get; set; }
        public string Server { get; set; }
        public string UserName { get; set; }
        public string Domain { get; set; }
        public int ColorDepth { get; set; }
        public int ExtendedDisconnectReason { get; private set; }

        /// <summary>
        /// Gives this assembly's version, not the Remote Desktop client version that the real
        /// control reports.
        /// </summary>
        public string Version
        {
            get { return GetType().Assembly.GetName().Version.ToString(); }
        }

        public MsRdpClientAdvancedSettings AdvancedSettings2 { get { return settings; } }
        public MsRdpClientAdvancedSettings AdvancedSettings6 { get { return settings; } }
        public MsRdpClientAdvancedSettings AdvancedSettings7 { get { return settings; } }
        public MsRdpClientAdvancedSettings AdvancedSettings8 { get { return settings; } }
        public MsRdpClientAdvancedSettings AdvancedSettings9 { get { return settings; } }

        /// <summary>
        /// Stored but never read here; on the real control they choose the security negotiation.
        /// </summary>
        bool IMsRdpClientNonScriptable7.EnableCredSspSupport { get; set; }
        bool IMsRdpClientNonScriptable7.NegotiateSecurityLayer { get; set; }
        string IMsRdpClientNonScriptable7.ClearTextPassword { set { password = value; } }

        // The stand-in has no credentials to delegate, so no extended setting changes what it does.
        void IMsRdpExtendedSettings.set_Property(string bstrPropertyName, ref object pValue) { }

        /// <summary>Raises OnEnterFullScreenMode or OnLeaveFullScreenMode when the value changes while connected.</summary>
        public bool FullScreen
        {
            get { return fullScreen; }
            // Only raises the events; unlike the real control, nothing here resizes or moves the
            // window.
            set
            {
                bool changed = fullScreen != value;
                fullScreen = value;
                if (!changed || client == null)
                    return;
                if (value)
                    OnEnterFullScreenMode?.Invoke(this, EventArgs.Empty);
                else
                    OnLeaveFullScreenMode?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Both do nothing here; the real AxHost uses this pair to create the ActiveX control and
        /// apply OcxState, which this stub only stores.
        /// </summary>
        public void BeginInit() { }
        public void EndInit() { }

        /// <summary>
        /// Returns the control itself, where AxHost.GetOcx returns the underlying COM object; casts
        /// to IMsRdpClientNonScriptable7 or IMsRdpExtendedSettings still work because this class
        /// implements both.
        /// </summary>
        public object GetOcx()
        {
            return this;
        }

        /// <summary>
        /// Unlike the real control, which returns at once, speaks RDP and reports its result
        /// through events, this blocks on a TCP connect and sends one plain-text line; a failed
        /// connect raises OnDisconnected with reason 516 before Connect returns.
        /// </summary>
        public void Connect()
        {
            if (!Open())
                OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(DiscReasonConnectFailed));
        }

        public ControlReconnectStatus Reconnect(uint ulWidth, uint ulHeight)
        {
            return Open() ? ControlReconnectStatus.controlReconnectStarted : ControlReconnectStatus.controlReconnectBlocked;
        }

        public string GetErrorDescription(uint disconnectReason, uint extendedDisconnectReason)
        {
            switch (disconnectReason)
            {
                case DiscReasonConnectFailed: return "The remote computer can't be reached at " + Server + ":" + settings.RDPPort + ".";
                case DiscReasonConnectionLost: return "The connection to the remote computer was lost.";
                default: return "Disconnected (" + disconnectReason + ", " + extendedDisconnectReason + ").";
            }
        }

        /// <summary>Connects and logs on; false when the host can't be reached.</summary>
        private bool Open()
        {
            OnConnecting?.Invoke(this, EventArgs.Empty);
            TcpClient tcp = new TcpClient();
            try
            {
                tcp.Connect(Server, settings.RDPPort);
                StreamWriter writer = new StreamWriter(tcp.GetStream());
                writer.Write(settings.PCB + " " + Domain + "\\" + UserName + " " + password + "\n");
                writer.Flush();
            }
            catch (SocketException)
            {
                tcp.Close();
                return false;
            }
            client = tcp;
            uiContext = SynchronizationContext.Current;
            new Thread(() => WatchConnection(tcp)) { IsBackground = true }.Start();
            OnConnected?.Invoke(this, EventArgs.Empty);
            Invalidate();
            return true;
        }

        /// <summary>Waits until the host closes the connection, then reports it lost on the UI thread.</summary>
        private void WatchConnection(TcpClient tcp)
        {
            try
            {
                byte[] buffer = new byte[256];
                while (tcp.GetStream().Read(buffer, 0, buffer.Length) > 0) { }
            }
            catch (Exception) { }
            uiContext.Post(_ =>
            {
                if (client != tcp)
                    return;
                client = null;
                tcp.Close();
                OnDisconnected?.Invoke(this, new IMsTscAxEvents_OnDisconnectedEvent(DiscReasonConnectionLost));
            }, null);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (client != null)
                TextRenderer.DrawText(e.Graphics, "Connected to " + Server + ":" + settings.RDPPort + ", VM " + settings.PCB, Font, new Point(10, 10), Color.White);
        }

        protected override void Dispose(bool disposing)
        {
            TcpClient tcp = client;
            client = null;
            tcp?.Close();
            base.Dispose(disposing);
        }
    }
}
