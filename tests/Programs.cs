using System;
using System.Diagnostics;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;

namespace Tests
{
    /// <summary>Starts the built programs under Mono as their users do, each from its own output folder.</summary>
    static class Programs
    {
        public static readonly string Root = FindRoot();

        public static string Exe(string project, string name)
        {
            // The configuration is the name of the folder above the test's output folder: tests
            // run from bin/Release/net48 start Root/<project>/bin/Release/net48/<name>.
            string configuration = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory).Parent.Name;
            return Path.Combine(Root, project, "bin", configuration, "net48", name);
        }

        /// <summary>A LocalApplicationData of its own, holding the log folder that the installer makes.</summary>
        public static string NewDataHome()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(Path.Combine(home, "Welnetor", "edc", "softclient", "logs"));
            return home;
        }

        public static string Log(string dataHome)
        {
            string log = Path.Combine(dataHome, "Welnetor", "edc", "softclient", "logs", "VMLauncher.log");
            return File.Exists(log) ? File.ReadAllText(log) : "";
        }

        public static Process Start(string exe, string dataHome, params string[] args)
        {
            // Each argument is wrapped in double quotes so that values with spaces reach the
            // program as one argument.
            var info = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                WorkingDirectory = Path.GetDirectoryName(exe)
            };
            // MONO_IOMAP lets Mono resolve backslash-separated and case-mismatched paths such as
            // the logger's; Mono takes LocalApplicationData from XDG_DATA_HOME.
            info.EnvironmentVariables["MONO_IOMAP"] = "all";
            info.EnvironmentVariables["XDG_DATA_HOME"] = dataHome;
            info.EnvironmentVariables["PATH"] = Path.Combine(Root, "stubs", "powershell") + ":" + Environment.GetEnvironmentVariable("PATH");
            return Process.Start(info);
        }

        /// <summary>Runs the program to its end and returns what it printed.</summary>
        public static string Run(string exe, string dataHome, params string[] args)
        {
            using (Process process = Start(exe, dataHome, args))
            {
                // Output is read while waiting, so a full pipe cannot stall the program; after 60
                // seconds it is killed and the test fails with a timeout.
                var output = process.StandardOutput.ReadToEndAsync();
                if (!process.WaitForExit(60000))
                {
                    process.Kill();
                    throw new TimeoutException(Path.GetFileName(exe) + " did not exit");
                }
                return output.Result;
            }
        }

        public static bool WaitFor(Func<bool> condition)
        {
            // At most 300 checks 100 ms apart, about 30 seconds, then one last check whose result
            // is returned.
            for (int i = 0; i < 300 && !condition(); i++)
                Thread.Sleep(100);
            return condition();
        }

        /// <summary>The accVMConnectPassword value for a password, by the scheme that the README gives.</summary>
        public static string EncryptPassword(string password)
        {
            // The inverse of CipherEncryptionHelper.Decrypt, with the same key and IV strings;
            // Aes.Create defaults to CBC with PKCS7 padding.
            using (Aes aes = Aes.Create())
            using (ICryptoTransform encryptor = aes.CreateEncryptor(Encoding.ASCII.GetBytes("WelnetorEdcSoftClientVMConnect01"), Encoding.ASCII.GetBytes("EdcVMLauncher328")))
            {
                byte[] plain = Encoding.UTF8.GetBytes(password);
                return Convert.ToBase64String(encryptor.TransformFinalBlock(plain, 0, plain.Length));
            }
        }

        private static string FindRoot()
        {
            DirectoryInfo dir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            // Climbs from the test output folder until it finds the folder holding
            // RemoteClient.slnx.
            while (!File.Exists(Path.Combine(dir.FullName, "RemoteClient.slnx")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
