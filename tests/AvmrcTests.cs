using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using avmrc;
using Xunit;

namespace Tests
{
    /// <summary>Runs avmrc.exe with the powershell.exe stand-in from stubs/ on PATH.</summary>
    public class AvmrcTests
    {
        static readonly string Avmrc = Programs.Exe("avmrc", "avmrc.exe");

        /// <summary>
        /// Every file has the same four lines; the apostrophes in the password and user name show
        /// whether avmrc doubles them inside single-quoted PowerShell strings.
        /// </summary>
        static string ConnectionFile(params string[] extraLines)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[]
            {
                "full address:s:vcenter.example.test",
                "accPCBName:s:Win10-VM",
                "accVMConnectPassword:s:" + Programs.EncryptPassword("pa'ss w0rd"),
                "username:s:o'brien@vsphere.local"
            });
            File.AppendAllLines(file, extraLines);
            return file;
        }

        [Fact]
        public void GeneratedScriptHoldsTheQuotedValuesAndIsDeletedWhenTheProgramExits()
        {
            // These extra settings give a non-default port, ask for the password in plain text and
            // select the generated script instead of the bundled one.
            string file = ConnectionFile("viserverport:s:8443", "viserverplainpass:s:yes", "vifilegen:s:yes");

            string dataHome = Programs.NewDataHome();
            string output = Programs.Run(Avmrc, dataHome, file);

            Assert.Contains("Connect-Viserver -server 'vcenter.example.test' -User 'o''brien@vsphere.local'  -Password 'pa''ss w0rd'  -Port '8443'", output);
            Assert.Contains("Open-VMConsoleWindow -VM 'Win10-VM'", output);
            // Any .ps1 file written under the data home must be gone once the program has exited.
            Assert.Empty(Directory.GetFiles(dataHome, "*.ps1", SearchOption.AllDirectories));
        }

        [Fact]
        public void BundledScriptGetsTheFiveArgumentsWithTheDefaultPort()
        {
            string file = ConnectionFile();

            string output = Programs.Run(Avmrc, Programs.NewDataHome(), file);

            // With no extra lines, the bundled edcvmrc.ps1 gets server, VM, user, port 443 and
            // last the encrypted password, whose value is not checked.
            Assert.Contains("edcvmrc.ps1'\npowershell arg: 'vcenter.example.test'\npowershell arg: 'Win10-VM'\npowershell arg: 'o''brien@vsphere.local'\npowershell arg: '443'\npowershell arg: ", output);
            Assert.Contains("param($server, $vm, $user, $port, $encpass)", output);
        }

        [Fact]
        public void AMissingConnectionFileIsLoggedAndTheLaunchGoesOn()
        {
            string dataHome = Programs.NewDataHome();

            // The path points at a file that does not exist in a freshly made folder.
            Programs.Run(Avmrc, dataHome, Path.Combine(dataHome, "missing.rdp"));

            string log = Programs.Log(dataHome);
            Assert.Contains("err file parsing error", log);
            Assert.Contains("launch done", log);
        }

        [Fact]
        public void EncryptGivesHexOfTheMachineProtectedText()
        {
            string hex = new Form1().Encrypt("pässword");

            // Two hex digits make one byte, for example "0A" gives 10; the bytes are then
            // unprotected with machine scope and read as UTF-16.
            byte[] blob = new byte[hex.Length / 2];
            for (int i = 0; i < blob.Length; i++)
                blob[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
            Assert.Equal("pässword", Encoding.Unicode.GetString(ProtectedData.Unprotect(blob, null, DataProtectionScope.LocalMachine)));
            Assert.Throws<ArgumentNullException>(() => new Form1().Encrypt(null));
        }
    }
}
