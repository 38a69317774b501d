using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Security.Principal;
using VMConnect;

namespace VMConnect
{
    class Logger
    {
        private static readonly object obj = new object();
        public static void Write(string logMessage)
        {
            lock (obj)
            {
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string fileName = filePath + "\\Welnetor\\edc\\softclient\\logs\\VMLauncher.log";

                if (!File.Exists(fileName))
                {
                    FileStream fs = File.Create(fileName);
                    fs.Close();
                }
                FileInfo fileInfo = new FileInfo(fileName);

                if (fileInfo.Length > 1000000)
                {
                    string tempPath = Path.GetDirectoryName(fileName);


                    if (File.Exists(tempPath + @"\VMLauncher-5.log"))
                    {
                        File.Delete(tempPath + @"\VMLauncher-5.log");
                    }



                    if (File.Exists(tempPath + @"\VMLauncher-4.log"))
                    {
                        File.Move(tempPath + @"\VMLauncher-4.log", tempPath + @"\VMLauncher-5.log");
                    }

                    if (File.Exists(tempPath + @"\VMLauncher-3.log"))
                    {
                        File.Move(tempPath + @"\VMLauncher-3.log", tempPath + @"\VMLauncher-4.log");
                    }
                    if (File.Exists(tempPath + @"\VMLauncher-2.log"))
                    {
                        File.Move(tempPath + @"\VMLauncher-2.log", tempPath + @"\VMLauncher-3.log");
                    }

                    if (File.Exists(tempPath + @"\VMLauncher-1.log"))
                    {
                        File.Move(tempPath + @"\VMLauncher-1.log", tempPath + @"\VMLauncher-2.log");
                    }

                    if (File.Exists(tempPath + @"\VMLauncher.log"))
                    {
                        File.Move(tempPath + @"\VMLauncher.log", tempPath + @"\VMLauncher-1.log");
                    }

                }


                try
                {//Append some text to the file
                    using (StreamWriter txtWriter = File.AppendText(fileName))
                    {

                        AppendLog(logMessage, txtWriter);


                        txtWriter.Close();
                    }
                }
                catch (Exception ex)
                {

                }


            }
        }
        static void AppendLog(string logMessage, TextWriter txtWriter)
        {
            try
            {
                txtWriter.WriteLine("{0} :{1}", DateTime.Now.ToString("dd/MM/yy HH:mm:ss"), logMessage);
            }
            catch (Exception ex)
            {
            }
        }
    }

    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {

            Logger.Write("=========================================================================================================\n vmconnect 3.2.8.001");
         

            if (args.Count() == 0) //show version
            {

System.Windows.Forms.MessageBox.Show("VMLauncher version:  3.2.8.001","Version",System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                return;
            }

            IntPtr VPNLibrary = IntPtr.Zero;


            try
            {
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

                    NativeMethods.FreeLibrary(VPNLibrary);

                }
            }
            catch (Exception ex)
            {
                System.Diagnostics.FileVersionInfo m = System.Diagnostics.FileVersionInfo.GetVersionInfo(@System.Environment.SystemDirectory + @"\mstsc.exe");
                System.Windows.Forms.MessageBox.Show("Current RDP version " + m.ProductVersion + " is not supported.\nPlease upgrade RDP module.");
                Logger.Write("application exit coz problem:" + ex.ToString());
            }

            Logger.Write("application exit");


        }
    }
}
