/*
 * Appends one timestamped line per call to VMLauncher.log in Welnetor\edc\softclient\logs under
 * the user's local application data. Before writing, it rotates the file once it has grown past
 * 1,000,000 bytes, keeping at most five older files from VMLauncher-1.log (newest) to
 * VMLauncher-5.log (oldest). Errors while appending are swallowed, but errors while checking,
 * creating or rotating the file reach the caller.
 */
using System;
using System.IO;

namespace VMConnect
{
    class Logger
    {
        /// <summary>
        /// Shared by every Write call, so rotation and appending never interleave between threads
        /// of this process; other processes are not held back by it.
        /// </summary>
        private static readonly object logLock = new object();
        public static void Write(string logMessage)
        {
            lock (logLock)
            {
                string filePath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData);
                string fileName = filePath + "\\Welnetor\\edc\\softclient\\logs\\VMLauncher.log";

                // The logs folder must already exist: File.Create does not make missing folders,
                // and this runs outside the try.
                if (!File.Exists(fileName))
                {
                    FileStream fs = File.Create(fileName);
                    fs.Close();
                }
                FileInfo fileInfo = new FileInfo(fileName);

                // The size is checked before appending, so the file can end up past the limit by
                // the message being written.
                if (fileInfo.Length > 1000000)
                {
                    string tempPath = Path.GetDirectoryName(fileName);


                    // Files shift from oldest to newest so that each Move finds its target free:
                    // -5 is deleted, -4 becomes -5, and so on, and the current log becomes -1;
                    // AppendText then starts a new VMLauncher.log.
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
}
