/*
 * Starts the launcher: it logs a banner, shows the version and exits when given no arguments, then
 * loads a native library matching the process bitness and runs the EDCConnect form. Any exception
 * from running the form is shown to the user as an unsupported RDP version, naming the product
 * version of mstsc.exe in the system directory, and is logged.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Security.Principal;
using VMConnect;

namespace VMConnect
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            Logger.Write("=========================================================================================================\n vmconnect 3.2.8.001");
         

            // Arguments are only counted here, so any argument at all skips the version box and
            // goes on to launch.
            if (args.Count() == 0) //show version
            {

System.Windows.Forms.MessageBox.Show("VMLauncher version:  3.2.8.001","Version",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            IntPtr VPNLibrary = IntPtr.Zero;


            try
            {
                // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the DLL loaded
                // matches the process's own bitness.
                if (IntPtr.Size == 8)
                {
                    VPNLibrary = NativeMethods.LoadLibrary("vpnlsp_x64.dll");
                    Logger.Write("vpnlsp_x64 loading vpnlsp");
                }
                else
                {
                    VPNLibrary = NativeMethods.LoadLibrary("vpnlsp_x32.dll");
                    Logger.Write("vpnlsp_x32 loading vpnlsp");
                }
            }
            catch (Exception ex)
            {
                Logger.Write("problem loading vpnlsp" + ex.ToString());
            }

           


            try
            {
                {
                   
                    Application.EnableVisualStyles();
                    Application.SetCompatibleTextRenderingDefault(false);
                  
                    Application.Run(new EDCConnect());

                    // This runs only once Run returns, which is when the form's message loop ends.
                    NativeMethods.FreeLibrary(VPNLibrary);

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.FileVersionInfo mstscVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(System.Environment.SystemDirectory + @"\mstsc.exe");
                System.Windows.Forms.MessageBox.Show("Current RDP version " + mstscVersion.ProductVersion + " is not supported.\nPlease upgrade RDP module.");
                Logger.Write("application exit coz problem:" + ex.ToString());
            }

            Logger.Write("application exit");


        }
    }
}
