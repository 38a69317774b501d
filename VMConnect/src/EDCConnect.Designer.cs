namespace VMConnect
{
    partial class EDCConnect
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EDCConnect));
            this.axMsRdpClient8NotSafeForScripting1 = new AxMSTSCLib.AxMsRdpClient8NotSafeForScripting();
            ((System.ComponentModel.ISupportInitialize)(this.axMsRdpClient8NotSafeForScripting1)).BeginInit();
            this.SuspendLayout();
            // 
            // axMsRdpClient8NotSafeForScripting1
            // 
            this.axMsRdpClient8NotSafeForScripting1.AllowDrop = true;
            this.axMsRdpClient8NotSafeForScripting1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
            | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.axMsRdpClient8NotSafeForScripting1.Enabled = true;
            this.axMsRdpClient8NotSafeForScripting1.Location = new System.Drawing.Point(-1, -2);
            this.axMsRdpClient8NotSafeForScripting1.Name = "axMsRdpClient8NotSafeForScripting1";
            this.axMsRdpClient8NotSafeForScripting1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axMsRdpClient8NotSafeForScripting1.OcxState")));
            this.axMsRdpClient8NotSafeForScripting1.Padding = new System.Windows.Forms.Padding(3);
            this.axMsRdpClient8NotSafeForScripting1.Size = new System.Drawing.Size(637, 436);
            this.axMsRdpClient8NotSafeForScripting1.TabIndex = 0;
            this.axMsRdpClient8NotSafeForScripting1.UseWaitCursor = true;
            this.axMsRdpClient8NotSafeForScripting1.Visible = false;
            this.axMsRdpClient8NotSafeForScripting1.OnConnecting += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnConnecting);
            this.axMsRdpClient8NotSafeForScripting1.OnConnected += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnConnected);
            this.axMsRdpClient8NotSafeForScripting1.OnDisconnected += new AxMSTSCLib.IMsTscAxEvents_OnDisconnectedEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnDisconnected);
            this.axMsRdpClient8NotSafeForScripting1.OnEnterFullScreenMode += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnEnterFullScreenMode);
            this.axMsRdpClient8NotSafeForScripting1.OnLeaveFullScreenMode += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnLeaveFullScreenMode);
            this.axMsRdpClient8NotSafeForScripting1.OnFatalError += new AxMSTSCLib.IMsTscAxEvents_OnFatalErrorEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnFatalError);
            this.axMsRdpClient8NotSafeForScripting1.OnWarning += new AxMSTSCLib.IMsTscAxEvents_OnWarningEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnWarning_1);
            this.axMsRdpClient8NotSafeForScripting1.OnRemoteDesktopSizeChange += new AxMSTSCLib.IMsTscAxEvents_OnRemoteDesktopSizeChangeEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnRemoteDesktopSizeChange);
            this.axMsRdpClient8NotSafeForScripting1.OnIdleTimeoutNotification += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnIdleTimeoutNotification);
            this.axMsRdpClient8NotSafeForScripting1.OnAutoReconnecting += new AxMSTSCLib.IMsTscAxEvents_OnAutoReconnectingEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnAutoReconnecting);
            this.axMsRdpClient8NotSafeForScripting1.OnAuthenticationWarningDisplayed += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnAuthenticationWarningDisplayed);
            this.axMsRdpClient8NotSafeForScripting1.OnAuthenticationWarningDismissed += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnAuthenticationWarningDismissed);
            this.axMsRdpClient8NotSafeForScripting1.OnLogonError += new AxMSTSCLib.IMsTscAxEvents_OnLogonErrorEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnLogonError);
            this.axMsRdpClient8NotSafeForScripting1.OnServiceMessageReceived += new AxMSTSCLib.IMsTscAxEvents_OnServiceMessageReceivedEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnServiceMessageReceived);
            this.axMsRdpClient8NotSafeForScripting1.OnNetworkStatusChanged += new AxMSTSCLib.IMsTscAxEvents_OnNetworkStatusChangedEventHandler(this.axMsRdpClient8NotSafeForScripting1_OnNetworkStatusChanged);
            this.axMsRdpClient8NotSafeForScripting1.OnAutoReconnected += new System.EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnAutoReconnected);
            this.axMsRdpClient8NotSafeForScripting1.OnAutoReconnecting2 += new AxMSTSCLib.IMsTscAxEvents_OnAutoReconnecting2EventHandler(this.axMsRdpClient8NotSafeForScripting1_OnAutoReconnecting2);
            // 
            // EDCConnect
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.BackColor = System.Drawing.SystemColors.ControlDarkDark;
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
            this.ClientSize = new System.Drawing.Size(637, 436);
            this.Controls.Add(this.axMsRdpClient8NotSafeForScripting1);
            this.DoubleBuffered = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EDCConnect";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Text = "VMConnect";
            this.Load += new System.EventHandler(this.EDCConnect_Load);
            this.Resize += new System.EventHandler(this.EDCConnect_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.axMsRdpClient8NotSafeForScripting1)).EndInit();
            this.ResumeLayout(false);

        }

        private AxMSTSCLib.AxMsRdpClient8NotSafeForScripting axMsRdpClient8NotSafeForScripting1;
    }
}
