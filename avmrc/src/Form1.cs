/*
 * Launches a VMware console session from a connection file given as the only command-line
 * argument. On load the form minimizes itself, shows the wait box and starts a background worker.
 * The worker parses key:type:value lines and takes a mutex named after the target, so a second
 * launch for the same address and VM quits. It then runs hidden PowerShell, either on a freshly
 * written script or on edcvmrc.ps1 beside the executable with quoted arguments. The mutex lives in
 * Program.launchMutex and is released on the worker thread that created it, after PowerShell
 * exits.
 */
using System;
using System.Linq;
using System.IO;
using System.Windows.Forms;
using System.Reflection;
using System.Diagnostics;
using System.Threading;
using System.Security.Cryptography;
using System.Text;
using VMConnect;

namespace avmrc
{
    public partial class Form1 : Form
    {
        public Form1()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the machine-scoped DPAPI blob of the UTF-16 bytes as uppercase hex with the
        /// dashes removed, e.g. bytes 0A 1B become "0A1B". The generated script hands this form to
        /// ConvertTo-SecureString, and the argument branch passes it as the last argument.
        /// </summary>
        public string Encrypt(string plainText)
        {

            if (plainText == null)
            {
                throw new ArgumentNullException("plainText");
            }

            //Encrypt the data using DataProtectionScope.LocalMachine. The result can be decrypted
            //by any user on the same machine.
            return BitConverter.ToString(ProtectedData.Protect(Encoding.Unicode.GetBytes(plainText), null, DataProtectionScope.LocalMachine)).Replace("-", string.Empty);
        }

        /// <summary>
        /// Builds a PowerShell single-quoted literal, in which no $ or backtick is expanded. Null
        /// becomes '', and each ASCII or typographic single quote is doubled so it stays literal,
        /// e.g. O'Brien becomes 'O''Brien'.
        /// </summary>
        static string PsQuote(string value)
        {
            value = value ?? "";
            foreach (char q in new[] { '\'', '\u2018', '\u2019', '\u201A', '\u201B' })
                value = value.Replace(q.ToString(), new string(q, 2));
            return "'" + value + "'";
        }

        /// <summary>
        /// Wraps the PsQuote result in double quotes for the Windows command-line parser that
        /// splits powershell.exe's arguments. A run of n backslashes is copied as is, unless a
        /// double quote follows, when it becomes 2n+1 so the quote survives; e.g. a"b becomes
        /// "'a\"b'".
        /// </summary>
        static string PsArg(string value)
        {
            StringBuilder sb = new StringBuilder("\"");
            int slashes = 0;
            foreach (char ch in PsQuote(value))
            {
                if (ch == '\\') { slashes++; continue; }
                sb.Append('\\', ch == '"' ? slashes * 2 + 1 : slashes);
                sb.Append(ch);
                slashes = 0;
            }
            // Backslashes left at the end sit just before the closing quote, so they are doubled
            // to keep that quote a delimiter.
            sb.Append('\\', slashes * 2);
            return sb.Append('"').ToString();
        }

        private void Form1_Load(object sender, EventArgs e)
        {

            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the label shows which
            // build is running.
            if (IntPtr.Size == 8) version.Text = "Welnetor VMRC(64) Version: 1.0.0.1";
            else if (IntPtr.Size == 4) version.Text = "Welnetor VMRC(86) Version: 1.0.0.1";

            Logger.Write("vmconnect version :" + version.Text);

            string[] args = Environment.GetCommandLineArgs();

            // args[0] is the executable, so only a launch with exactly one extra argument, the
            // connection file, starts a connection; otherwise the form just shows the version.
            if (args.Count() == 2)
            {
                Logger.Write("args :" + args.ElementAt(1));

                WindowState = FormWindowState.Minimized;
                // Mono hangs when it recreates the handle of a minimized form, as ShowInTaskbar does.
                if (Type.GetType("Mono.Runtime") == null)
                    ShowInTaskbar = false;
                
                // The wait box is the visible window while this form stays minimized; closing it
                // exits the application.
                waitbox wbox = new waitbox();
                wbox.Show();
                wbox.Focus();
                wbox.Activate();

                backgroundWorker1.RunWorkerAsync();
            }

        }

        /// <summary>
        /// Returns true only if no mutex with this name is open yet. In that case it creates and
        /// owns one in Program.launchMutex, which blocks a second launch for the same machine.
        /// </summary>
        static bool IsFresh(string name)
        {
            try
            {
                // Any failure to open, not only a missing mutex, counts as a fresh launch.
                Mutex.OpenExisting(name);
            }
            catch
            {
                // Created and owned on the calling worker thread, which is why ReleaseMutex later
                // has to run on that same thread.
                Program.launchMutex = new System.Threading.Mutex(true, name);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Ends with Application.Exit on every path past parsing, so the form never stays open
        /// after an attempt.
        /// </summary>
        private void backgroundWorker1_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            string line;
            string ip = "";
            string userName = "";
            string password = "";
            string pcbname = "";
            string viserverport = "";
            string viserverplainpass = "";
            string viFileGen = "";
            string powerargs = "";

            string psPath = Environment.SystemDirectory + "\\WindowsPowerShell\\v1.0\\powershell.exe";
            // -Command runs the text that follows; a hidden window, no profile and a bypassed
            // execution policy let an unsigned script run unseen.
            string powerstart = " -windowstyle hidden -NoProfile -ExecutionPolicy Bypass -Command ";
            Logger.Write("ps:" + psPath + " arg:" + powerstart);

            string ps1path = "";
            string ps1name = "";

            try
            {

                // Read the file line by line.  
                System.IO.StreamReader file = System.IO.File.OpenText(Environment.GetCommandLineArgs().ElementAt(1));
                Logger.Write("rdp parse start");
                while ((line = file.ReadLine()) != null)
                {
                    // full address:s:10.11.31.11:44760  server port:i:44760  
                    string[] parts = line.Split(':');
                    if (parts.Count() >= 3)
                    {
                        if (parts.ElementAt(0) == "full address")
                        {
                            ip = parts[2].Trim();
                        }

                        if (parts.ElementAt(0) == "accPCBName")
                        {
                            pcbname = parts[2].Trim();
                        }
                        if (parts.ElementAt(0) == "accVMConnectPassword")
                        {
                            password = CipherEncryptionHelper.Decrypt(parts[2].Trim());
                        }
                        if (parts.ElementAt(0) == "username")
                        {
                            userName = parts[2].Trim();
                        }
                        if (parts.ElementAt(0) == "viserverport")
                        {
                            viserverport = parts[2].Trim();
                        }
                        if (parts.ElementAt(0) == "viserverplainpass")
                        {
                            viserverplainpass = parts[2].Trim();
                        }

                        if (parts.ElementAt(0) == "vifilegen")
                        {
                            viFileGen = parts[2].Trim();
                        }

                    }
                }
                file.Close();
		
                Logger.Write("rdp parse done");
            }
            catch (Exception e1)
            {
                // A missing or unreadable file is only logged; the run continues with empty
                // strings for unread fields.
                Logger.Write("err file parsing error :"  + e1.Message);
            }

            line = "";

            if (IsFresh(ip+"_"+pcbname))
            {
                Logger.Write("fresh app launch");
            }
            else
            {
                Logger.Write(" *Already connection is in process, so exiting*");
                System.Windows.Forms.Application.Exit();
                return;
            }

            powerargs = powerstart + "\"& '" + ps1path + "'\"";

            // A vifilegen value longer than two characters selects writing a one-off script;
            // otherwise the bundled edcvmrc.ps1 receives the values as arguments.
            if (viFileGen.Length > 2)
            {

                Logger.Write("Method: ps file generation ");
		
                try
                {
	            string path = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\Welnetor\edc\softclient\logs\connection";
                    System.IO.Directory.CreateDirectory(path);
                    // A GUID name keeps concurrent launches from overwriting each other's scripts.
                    ps1name = Guid.NewGuid().ToString();
                    ps1path = path + @"\" + ps1name + ".ps1";
                    powerargs = powerstart + "\"& '" + ps1path + "'\"";
                    Logger.Write("creating ps " + ps1path);
                }
                catch (Exception e1)
                {
                    Logger.Write("err path init :"  + e1.Message);
                }

                try
                {
                    using (StreamWriter outputFile = new StreamWriter(ps1path))
                    {
                        Logger.Write("writing ps file");
                        string script = "";


                        // $hcode turns the DPAPI hex back into plain text through a SecureString
                        // and a BSTR, so the script holds only the protected form.
                        script = script + "$hcode = [Runtime.InteropServices.Marshal]::PtrToStringAuto([Runtime.InteropServices.Marshal]::SecureStringToBSTR((ConvertTo-SecureString \"" + Encrypt(password) + "\")))\n";
                        script = script + "Connect-Viserver -server " + PsQuote(ip) + " -User " + PsQuote(userName) + " ";

                        Logger.Write("   ps with " + ip + " for " + userName);

                        // A viserverplainpass longer than one character writes the password itself
                        // into the script instead of $hcode.
                        if (viserverplainpass.Length > 1)
                        {
                            script = script + " -Password " + PsQuote(password) + " ";
                            Logger.Write("   ps with plain pass");
                        }
                        else
                        {
                            script = script + " -Password $hcode ";
                            Logger.Write("   ps with encoded pass");
                        }


                        // -Port is added only for values longer than one character; otherwise the
                        // cmdlet's default applies, logged as 443.
                        if (viserverport.Length > 1)
                        {
                            script = script + " -Port " + PsQuote(viserverport) + " ";
                            Logger.Write("   ps with port " + viserverport);
                        }
                        else
                        {
                            script = script + " ";
                            Logger.Write("   ps with default port(443)");
                        }

                        script = script + " " + "\n";
                        Logger.Write("   ps with vmid " + pcbname);
                        script = script + "Open-VMConsoleWindow -VM " + PsQuote(pcbname) + "\n";
                        script = script + "$wshell = New-Object -ComObject wscript.shell;\n";
                        script = script + "Sleep 5\n";
                        // After a five-second pause the script focuses the VMware Remote Control
                        // window, waits again and sends Ctrl+Alt+Enter (^, % and ~ in SendKeys
                        // notation).
                        script = script + "$wshell.AppActivate('VMWare Remote Control')\n";
                        script = script + "Sleep 5\n";
                        script = script + "$wshell.SendKeys('^%~')";
                        script = script + "\n";


                        outputFile.WriteLine(script);
                        Logger.Write("   pswrite complete");
                    }
                }
                catch (Exception e1)
                {
                    Logger.Write("err ps file :" + e1.Message);
                }

            }
            else
            {

                Logger.Write("Method: ps file args ");

                // Here ps1path holds a command fragment calling edcvmrc.ps1 beside the executable,
                // not a file path, so it is never deleted.
                ps1path = "\" & '" + Path.GetDirectoryName(Assembly.GetEntryAssembly().Location) + @"\edcvmrc.ps1'" + "\"";

                Logger.Write(" ps file " + ps1path);
                // An empty port becomes 443 because the arguments are positional and each must be
                // present.
                if (viserverport.Length == 0)
                    viserverport = "443";

                string encpass = Encrypt(password);
                // Order is address, VM, user, port, protected password; encpass holds only hex
                // digits, so plain single quotes suffice.
                ps1path = ps1path + " " + PsArg(ip) + "  " + PsArg(pcbname) + " " + PsArg(userName) + " " + PsArg(viserverport) + " '" + encpass + "'";

                powerargs = powerstart + " " + ps1path;
                Logger.Write(" ps file with arg " + powerargs.Replace(encpass, "****"));
            }

            try
            {
                Process powerShell = new Process();
                powerShell.StartInfo.UseShellExecute = false;

                Logger.Write("launch ps file " );
                powerShell.StartInfo.FileName = psPath;
                powerShell.StartInfo.Arguments = powerargs;
                powerShell.StartInfo.CreateNoWindow = true;
                powerShell.Start();
                // Blocking keeps the mutex held for the whole PowerShell run, so a repeat launch
                // for the same target quits meanwhile.
                powerShell.WaitForExit();
                // The generated script can hold the password, so it goes once PowerShell is done with it.
                if (viFileGen.Length > 2)
                    File.Delete(ps1path);
                Logger.Write("launch done ");
                Program.launchMutex.ReleaseMutex();
                System.Windows.Forms.Application.Exit();
            }
            catch (Exception e1)
            {
                Logger.Write("err run ps file :" + e1.Message);
                // The mutex is not released here; the operating system frees it when the process
                // ends.
                System.Windows.Forms.Application.Exit();
            }
        }
    }
}
