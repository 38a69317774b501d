/*
 * Hosts a remote desktop ActiveX control in a form and connects it to a virtual machine console
 * using settings from a file passed on the command line. The Load handler parses that file into a
 * key/value table, derives user, domain, port, title, performance flags, colour depth and
 * connection type from it, configures the control, decrypts the password and calls Connect. The
 * control stays hidden until it reports a connection. On disconnect the handler either asks the
 * control to reconnect, relaunches this program with the same file, or exits. Resize and
 * full-screen events keep the control's full-screen state in step with the window state, and most
 * other handlers only log.
 */
using System;
using System.IO;
using System.Collections;
using System.Linq;
using System.Security;
using System.Diagnostics;
using System.Windows.Forms;
using System.Security.Cryptography;
using AxMSTSCLib;
using System.Drawing;

namespace VMConnect
{
    public partial class EDCConnect : Form
    {


        /// <summary>
        /// Non-scriptable interface of the same control, obtained in Load through GetOcx so the
        /// password and security-layer settings can be set.
        /// </summary>
        private MSTSCLib.IMsRdpClientNonScriptable7 Ocx;

        public EDCConnect()
        {

            InitializeComponent();

        }
        /// <summary>
        /// Runs once when the form loads. First it fills cmdtab from the settings file, then it
        /// builds and starts the connection from cmdtab. A failure in the first stage is only
        /// logged, so the second stage still runs on whatever entries were read.
        /// </summary>
        private void EDCConnect_Load(object sender, EventArgs e)
        {
            Logger.Write("RDP version: "+ axMsRdpClient8NotSafeForScripting1.Version);
            Logger.Write("vmconnect started");
            try
            {
               
                string[] args = Environment.GetCommandLineArgs();

                if (args.Count() < 1)
                {
                    
                    return;
                }
                // Index 0 of the argument array is the executable path, so index 1 is taken as the
                // settings file; a read failure jumps to the outer catch and is logged.
                string[] readText = File.ReadAllLines(args[1]);
                Logger.Write("file " + args[1]);
                foreach (string s in readText)
                {

                    // Every line is echoed to the log, except that the value of the password entry
                    // is masked.
                    Logger.Write(" -" + (s.StartsWith("accVMConnectPassword") ? "accVMConnectPassword:****" : s));
                    try
                    {
                        // Lines follow a name:type:value layout. For example "server port:i:2179"
                        // gives key "server port" and value "2179". A value that itself contains
                        // ':' yields more than three parts, so that line is skipped.
                        string[] strlist = s.Split(':');

                        if (strlist.Count() == 3)
                        {

                            // Hashtable.Add throws on a repeated key and the empty catch swallows
                            // it, so the first occurrence of a key wins.
                            cmdtab.Add(strlist[0].Trim(), strlist[2].Trim());

                        }

                    }
                    catch (Exception ex)
                    {

                    }
                }

            }
            catch (Exception ex)
            {
                Logger.Write("problem parsing file " + ex.ToString());
            }
            

            {
                // Any exception in this block ends in the warning box and Application.Exit. This
                // includes a missing required key, because the Hashtable indexer returns null for
                // it and ToString then throws.
                try
                {
                    string user = "";
                    string domain = "";
                    // Default port used when the file has no usable "server port" entry.
                    int PORT = 2179;
                    string[] users;
                if (cmdtab["username"].ToString().Contains("\\"))
                {

                    users = cmdtab["username"].ToString().Split('\\');
                    if (users.Count() == 2)
                    {
                        domain = users[0];
                        user = users[1];
                    }
                    else
                    {
                        domain = "";
                        user = cmdtab["username"].ToString();

                    }

                }
                else
                {
                    domain = "";
                    user = cmdtab["username"].ToString();
                }

                try
                {
                    string port = cmdtab["server port"].ToString();
                    Logger.Write("original port string :" + port);
                    int tempPort = int.Parse(port);
                    Logger.Write("original port is :" + PORT);

                    // Only values above 50 replace the default. For example, 3389 is used, while 0
                    // or 50 leave 2179 in place; a missing or non-numeric value is handled by the
                    // catch below.
                    if (tempPort > 50)
                    {
                        PORT = tempPort;
                    }
                    Logger.Write("port is now :" + PORT);
                }
                catch (Exception ex)
                {
                    Logger.Write("cannot parsing port: using default " + PORT);
                }
                   
                    string Title = "";
                    // The window title starts as the server address and is replaced by a non-empty
                    // accDisplayTitle. If accDisplayTitle is absent, ToString on null throws and
                    // the address title is kept.
                    try
                    {
                        Title = cmdtab["full address"].ToString().Trim();
                        string temp = cmdtab["accDisplayTitle"].ToString().Trim();
                        if (temp != "")
                        {
                            Title = temp;

                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Write("title tag: " + Title);

                    }

                    this.Text = Title;
                    Logger.Write("user " + user + " domain " + domain);
                    Logger.Write("server " + cmdtab["full address"].ToString() + " guid " + cmdtab["accPCB"].ToString());

                    // Server, user, domain and the accPCB value are all applied before Connect,
                    // since the control reads them when the connection starts.
                    axMsRdpClient8NotSafeForScripting1.Server = (cmdtab["full address"].ToString());
                    axMsRdpClient8NotSafeForScripting1.UserName = user;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.PCB = cmdtab["accPCB"].ToString();

                    axMsRdpClient8NotSafeForScripting1.Domain = domain;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.RelativeMouseMode = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.SmartSizing = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.ConnectionBarShowMinimizeButton = false;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.ConnectionBarShowPinButton = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.ConnectionBarShowRestoreButton = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.ConnectToServerConsole = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.RedirectClipboard = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings7.AuthenticationServiceClass = "Microsoft Virtual Console Service";

                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings6.AuthenticationLevel = 2;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.EnableWindowsKey = 1;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.DisplayConnectionBar = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.Compress = 1;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.EnableAutoReconnect = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.MaxReconnectAttempts = 20;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.BandwidthDetection = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.EnableCredSspSupport = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.RedirectDevices=true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.RedirectDirectX = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.RedirectDrives = true;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.NetworkConnectionType = 6;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings9.DisableRdpdr = 0;

                    // Each option set to "1" ORs in its bit, and the ?. operator treats a missing
                    // key as not set. For example, wallpaper plus themes gives 0x1 | 0x8 = 0x9.
                    int performanceFlags = TS_PERF_DISABLE_NOTHING;
                    if (cmdtab["disable wallpaper"]?.ToString() == "1") performanceFlags |= TS_PERF_DISABLE_WALLPAPER;

                   if (cmdtab["disable full window drag"]?.ToString() == "1") performanceFlags |= TS_PERF_DISABLE_FULLWINDOWDRAG;
                    if (cmdtab["disable menu anims"]?.ToString() == "1") performanceFlags |= TS_PERF_DISABLE_MENUANIMATIONS;
                    if (cmdtab["disable themes"]?.ToString() == "1") performanceFlags |= TS_PERF_DISABLE_THEMING;
                    if (cmdtab["allow font smoothing"]?.ToString() == "1") performanceFlags |= TS_PERF_ENABLE_FONT_SMOOTHING;
                    if (cmdtab["allow desktop composition"]?.ToString() == "1") performanceFlags |= TS_PERF_ENABLE_DESKTOP_COMPOSITION;
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.PerformanceFlags = performanceFlags;

                    // Falls back to 24 bits per pixel when "session bpp" is missing or not an
                    // integer.
                    int colorBpp = 24;
                    try
                    {
                        colorBpp = int.Parse(cmdtab["session bpp"].ToString());
                    }
                    catch (Exception ex)
                    {

                    }

                  
                    axMsRdpClient8NotSafeForScripting1.ColorDepth = colorBpp;

                    // Overrides the NetworkConnectionType of 6 set above whenever the file gives a
                    // parsable unsigned value; otherwise 6 stays.
                    uint connectionType = 6;
                    try
                    {
                        connectionType = uint.Parse(cmdtab["connection type"].ToString());
                    }
                    catch (Exception ex)
                    {

                    }
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.NetworkConnectionType = connectionType;
                    // Full-screen and size are set before connecting so the session starts at the
                    // form's current bounds.
                    axMsRdpClient8NotSafeForScripting1.FullScreen = true;
                    axMsRdpClient8NotSafeForScripting1.Size = new System.Drawing.Size(this.Bounds.Width, this.Bounds.Height);
                    // The password and security-layer options are reached through this
                    // non-scriptable interface of the same control rather than through the wrapper
                    // class.
                    Ocx = (MSTSCLib.IMsRdpClientNonScriptable7)axMsRdpClient8NotSafeForScripting1.GetOcx();


                    Ocx.EnableCredSspSupport = true;
                    Ocx.NegotiateSecurityLayer = false;
                    // The file stores the password encrypted; it is decrypted here and handed
                    // straight to the control.
                    Ocx.ClearTextPassword = CipherEncryptionHelper.Decrypt(cmdtab["accVMConnectPassword"].ToString());
                    MSTSCLib.IMsRdpExtendedSettings extendedSettings = (MSTSCLib.IMsRdpExtendedSettings)axMsRdpClient8NotSafeForScripting1.GetOcx();
                    object disableDelegation = true;
                    // Set through the generic extended-settings interface by property name, with
                    // the value passed by reference as an object.
                    extendedSettings.set_Property("DisableCredentialsDelegation", ref disableDelegation);


                    // The port must be in place before Connect, which opens the connection using
                    // the current settings.
                    axMsRdpClient8NotSafeForScripting1.AdvancedSettings2.RDPPort = PORT;
                    // Connect returns before the session is up. The control becomes visible only
                    // when OnConnected fires.
                    axMsRdpClient8NotSafeForScripting1.Connect();


                    axMsRdpClient8NotSafeForScripting1.Focus();
  
                }
                catch (Exception ex)
                {
                    Logger.Write("problem in activex " + ex.ToString());

                    string message = "Failed to launch console session.\nPlease contact your administrator or upgrade to Remote Desktop Protocol 8.";
                    string title = "Connection Error";
                    MessageBoxButtons buttons = MessageBoxButtons.OK;
                    MessageBox.Show(message, title, buttons, MessageBoxIcon.Warning);
                    Application.Exit();
                }


            }



        }

        /// <summary>
        /// Hides the control and logs the reason with its text description. Reason 2308 leads to a
        /// reconnect attempt, falling back to asking the user; every other reason exits the
        /// application.
        /// </summary>
        private void axMsRdpClient8NotSafeForScripting1_OnDisconnected(object sender, AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEvent e)
        {
            axMsRdpClient8NotSafeForScripting1.Visible = false;
            string eMsg = axMsRdpClient8NotSafeForScripting1.GetErrorDescription((uint)e.discReason,
                (uint)axMsRdpClient8NotSafeForScripting1.ExtendedDisconnectReason);
            Logger.Write("disconnect code " + e.discReason + " msg=" + eMsg);
            // Only this reason code triggers reconnection; the CanAutoReconnect check below just
            // logs and does not change the path taken.
            if (e.discReason == 2308)
            {
                Logger.Write("Trying to reconnect ..");
                if (axMsRdpClient8NotSafeForScripting1.AdvancedSettings8.CanAutoReconnect)
                {
                    Logger.Write("can reconnect");
                }
                else
                {
                    Logger.Write("cannot reconnect");
                }

                // Reconnects at the form's current size. Any status other than started falls
                // through to the prompt.
                switch (axMsRdpClient8NotSafeForScripting1.Reconnect((uint)this.Bounds.Width, (uint)this.Bounds.Height))
                {
                    case MSTSCLib.ControlReconnectStatus.controlReconnectStarted:
                        Logger.Write("Trying to reconnect .. started");
                        break;
                    default:
                        Logger.Write("Trying to reconnect ..blocked");
                        // DefaultDesktopOnly shows the box on the active desktop, so it appears
                        // even while the session window is full screen.
                        DialogResult dialogResult = MessageBox.Show("The connection to the remote computer is lost, possibly due to network connectivity problems. \nClick on Yes to close existing connection and launch again or click on No to close connection.", "Reconnect", MessageBoxButtons.YesNo,
                                   MessageBoxIcon.Question, MessageBoxDefaultButton.Button1,
                                   MessageBoxOptions.DefaultDesktopOnly);
                        if (dialogResult == DialogResult.Yes)
                        {
                            Logger.Write("relaunch vmc process");
                            // Starts a fresh copy of this executable with the same settings file
                            // path, quoted so paths with spaces stay one argument, then closes
                            // this form.
                            System.Diagnostics.Process.Start(Application.ExecutablePath, "\"" + Environment.GetCommandLineArgs().ElementAt(1) + "\"");
                            Close();


                        }
                        else if (dialogResult == DialogResult.No)
                        {
                            Logger.Write("avoid relaunch, exit process");
                            Application.Exit();

                        }

                        break;

                }
            }
            else
            {
                Logger.Write("normal exit");
                Application.Exit();
            }
        }


        /// <summary>
        /// Keeps the control in full-screen mode and returns keyboard focus to it when the session
        /// enters full screen.
        /// </summary>
        private void axMsRdpClient8NotSafeForScripting1_OnEnterFullScreenMode(object sender, EventArgs e)
        {
             axMsRdpClient8NotSafeForScripting1.FullScreen = true;
             axMsRdpClient8NotSafeForScripting1.Focus();
        }

        int[] ints = { 29, 56, 83, 83, 56, 29 };

        bool[] bools = { false, false, false, true, true, true };

        /// <summary>
        /// Settings from the file, keyed by name with trimmed string values. A missing key reads
        /// back as null.
        /// </summary>
        private Hashtable cmdtab = new Hashtable();
        /// <summary>
        /// Bit values for the control's PerformanceFlags, combined with OR in the Load handler.
        /// </summary>
        int TS_PERF_ENABLE_ENHANCED_GRAPHICS = 0X10;
        int TS_PERF_DISABLE_FULLWINDOWDRAG = 0X2;
        int TS_PERF_DISABLE_THEMING = 0x8;
        int TS_PERF_ENABLE_DESKTOP_COMPOSITION = 0x100;
        int TS_PERF_ENABLE_FONT_SMOOTHING = 0x80;
        int TS_PERF_DISABLE_MENUANIMATIONS = 0X4;
        int TS_PERF_DISABLE_WALLPAPER = 0X1;
        int TS_PERF_DISABLE_NOTHING = 0X0;
        int TS_PERF_DISABLE_CURSOR_SHADOW = 0x20;
        int TS_PERF_DISABLE_CURSORSETTINGS = 0x40;

        /// <summary>
        /// Acts only when the window state actually changes. Maximized switches the control to full
        /// screen and Normal switches it back, while Minimized just records the new state.
        /// </summary>
        private void EDCConnect_Resize(object sender, EventArgs e)
        {
            if (this.WindowState != LastWindowState)
            {
                LastWindowState = this.WindowState;

                if (this.WindowState == FormWindowState.Maximized)
                {

                    axMsRdpClient8NotSafeForScripting1.FullScreen = true;
                    axMsRdpClient8NotSafeForScripting1.Focus();
                }

                if (this.WindowState == FormWindowState.Normal)
                {
                    axMsRdpClient8NotSafeForScripting1.FullScreen = false;
                    axMsRdpClient8NotSafeForScripting1.Focus();


                }
            }
        }
        /// <summary>
        /// Last window state seen by the Resize handler. It starts at Normal so the first change
        /// away from it is detected.
        /// </summary>
        FormWindowState LastWindowState = FormWindowState.Normal;

        /// <summary>
        /// Mirrors the control leaving full screen by clearing its FullScreen flag and refocusing
        /// it.
        /// </summary>
        private void axMsRdpClient8NotSafeForScripting1_OnLeaveFullScreenMode(object sender, EventArgs e)
        {
            axMsRdpClient8NotSafeForScripting1.FullScreen = false;
            axMsRdpClient8NotSafeForScripting1.Focus();
        }

        private void axMsRdpClient8NotSafeForScripting1_OnLogonError(object sender, AxMSTSCLib.IMsTscAxEvents_OnLogonErrorEvent e)
        {
            Logger.Write("e logon error attempt= " + e.lError);

        }

        private void axMsRdpClient8NotSafeForScripting1_OnNetworkStatusChanged(object sender, AxMSTSCLib.IMsTscAxEvents_OnNetworkStatusChangedEvent e)
        {
            Logger.Write("e netstatusChange banwidth= " + e.bandwidth + " quality=" + e.qualityLevel + " rtt=" + e.rtt);

        }

        private void axMsRdpClient8NotSafeForScripting1_OnRemoteDesktopSizeChange(object sender, AxMSTSCLib.IMsTscAxEvents_OnRemoteDesktopSizeChangeEvent e)
        {
            Logger.Write("e size  h=" + e.height + " w=" + e.width);

        }

        private void axMsRdpClient8NotSafeForScripting1_OnAutoReconnected(object sender, EventArgs e)
        {
            Logger.Write("e autoreconnected");

        }

        private void axMsRdpClient8NotSafeForScripting1_OnAutoReconnecting2(object sender, AxMSTSCLib.IMsTscAxEvents_OnAutoReconnecting2Event e)
        {
            Logger.Write("e autoreconnecting2 attempt= " + e.attemptCount + " Reason=" + e.disconnectReason + " maxattempt=" + e.maxAttemptCount+" netstatus="+e.networkAvailable);

        }

        /// <summary>
        /// Returning the automatic state lets the control keep retrying on its own, up to the 20
        /// attempts configured in Load.
        /// </summary>
        private MSTSCLib.AutoReconnectContinueState axMsRdpClient8NotSafeForScripting1_OnAutoReconnecting(object sender, AxMSTSCLib.IMsTscAxEvents_OnAutoReconnectingEvent e)
        {
            Logger.Write("e autoreconnecting=" + e.disconnectReason + " count=" + e.attemptCount);
            return MSTSCLib.AutoReconnectContinueState.autoReconnectContinueAutomatic;

        }

        /// <summary>
        /// Reveals the control, which the designer creates hidden, once the session is established.
        /// </summary>
        private void axMsRdpClient8NotSafeForScripting1_OnConnected(object sender, EventArgs e)
        {
            Logger.Write("e connected ");
            axMsRdpClient8NotSafeForScripting1.Visible = true;


        }

        private void axMsRdpClient8NotSafeForScripting1_OnConnecting(object sender, EventArgs e)
        {
            Logger.Write("e connecting");
        }

        private void axMsRdpClient8NotSafeForScripting1_OnFatalError(object sender, AxMSTSCLib.IMsTscAxEvents_OnFatalErrorEvent e)
        {

            Logger.Write("e Error = " + e.errorCode);
        }

        private void axMsRdpClient8NotSafeForScripting1_OnAuthenticationWarningDismissed(object sender, EventArgs e)
        {
            Logger.Write("e authwarn1 ");

        }

        private void axMsRdpClient8NotSafeForScripting1_OnAuthenticationWarningDisplayed(object sender, EventArgs e)
        {
            Logger.Write("e authwarn2 ");

        }

        private void axMsRdpClient8NotSafeForScripting1_OnServiceMessageReceived(object sender, AxMSTSCLib.IMsTscAxEvents_OnServiceMessageReceivedEvent e)
        {
            Logger.Write("e servicemsg = " + e.serviceMessage);
        }

        private void axMsRdpClient8NotSafeForScripting1_OnWarning(object sender, AxMSTSCLib.IMsTscAxEvents_OnWarningEvent e)
        {
            Logger.Write("e Warning = " + e.warningCode);
        }

        private void axMsRdpClient8NotSafeForScripting1_OnWarning_1(object sender, AxMSTSCLib.IMsTscAxEvents_OnWarningEvent e)
        {
            Logger.Write("e Warning = " + e.warningCode);
        }

        private void axMsRdpClient8NotSafeForScripting1_OnIdleTimeoutNotification(object sender, EventArgs e)
        {
            Logger.Write("e idletimeout hit ");
        }
    }

}
