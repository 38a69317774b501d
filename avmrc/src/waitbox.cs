/*
 * Shows a small topmost window with a moving marquee bar while the connection runs; closing it by
 * hand ends the whole application.
 */
using System;
using System.Windows.Forms;
using VMConnect;

namespace avmrc
{
    public partial class waitbox : Form
    {
        public waitbox()
        {
            InitializeComponent();
        }

        private void waitbox_Load(object sender, EventArgs e)
        {
            progressBar1.Style = ProgressBarStyle.Marquee;
            progressBar1.MarqueeAnimationSpeed = 50;
        }

        private void waitbox_FormClosed(object sender, FormClosedEventArgs e)
        {
            Logger.Write(" user exit waitbox");
            Application.Exit();
        }
    }
}
