using System.IO;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace Tests
{
    /// <summary>Runs VMConnect.exe against a TcpListener that stands for the Hyper-V host.</summary>
    public class VMConnectTests
    {
        static readonly string VMConnect = Programs.Exe("VMConnect", "VMConnect.exe");

        /// <summary>
        /// Without the PCB an empty line is written in its place; the colon and space in the
        /// password show that the value is read whole.
        /// </summary>
        static string ConnectionFile(int port, bool withPcb)
        {
            string file = Path.GetTempFileName();
            File.WriteAllLines(file, new[]
            {
                "full address:s:127.0.0.1",
                "server port:i:" + port,
                "username:s:CORP\\alice",
                withPcb ? "accPCB:s:4C4C4544-VM01" : "",
                "accVMConnectPassword:s:" + Programs.EncryptPassword("S3cr:t pw"),
                "disable wallpaper:i:1",
                "disable full window drag:i:1",
                "disable menu anims:i:1",
                // "disable themes" and "allow desktop composition" are left out, so they take their default.
                "allow font smoothing:i:1"
            });
            return file;
        }

        /// <summary>Waits for VMConnect to connect and returns the line that it logs on with.</summary>
        static string AcceptLogon(TcpListener host)
        {
            var accept = host.AcceptTcpClientAsync();
            Assert.True(accept.Wait(30000), "VMConnect did not connect");
            using (TcpClient session = accept.Result)
            {
                session.ReceiveTimeout = 30000;
                return new StreamReader(session.GetStream()).ReadLine();
            }
        }

        [Fact]
        public void LogsOnToTheHostAndReconnectsWhenTheConnectionIsLost()
        {
            // Port 0 lets the system pick a free port, which is then written into the connection
            // file.
            var host = new TcpListener(IPAddress.Loopback, 0);
            host.Start();
            int port = ((IPEndPoint)host.LocalEndpoint).Port;
            string dataHome = Programs.NewDataHome();
            using (var vmconnect = Programs.Start(VMConnect, dataHome, ConnectionFile(port, true)))
            {
                try
                {
                    Assert.Equal("4C4C4544-VM01 CORP\\alice S3cr:t pw", AcceptLogon(host));
                    // A second logon only arrives if VMConnect reconnected after the first session
                    // was closed.
                    Assert.Equal("4C4C4544-VM01 CORP\\alice S3cr:t pw", AcceptLogon(host));
                    Assert.True(Programs.WaitFor(() => Programs.Log(dataHome).Contains("Trying to reconnect .. started")), Programs.Log(dataHome));
                }
                finally
                {
                    // VMConnect keeps running after the checks, so it is killed whether or not
                    // they passed.
                    vmconnect.Kill();
                    host.Stop();
                }
            }
        }

        [Fact]
        public void AFileWithoutThePcbFailsToLaunch()
        {
            string dataHome = Programs.NewDataHome();
            // No listener is started, so the port is not used; the PCB line is what is missing.
            using (var vmconnect = Programs.Start(VMConnect, dataHome, ConnectionFile(2179, false)))
            {
                // The log must report the problem within WaitFor's time; its content is the
                // failure message.
                bool failed = Programs.WaitFor(() => Programs.Log(dataHome).Contains("problem in activex"));
                vmconnect.Kill();
                Assert.True(failed, Programs.Log(dataHome));
            }
        }
    }
}
