/*
 * Prints a PDF file to a named printer and then deletes the file. Main takes a mode, a printer
 * name and a file path. In mode 1 it first rewrites the file in place by bit-inverting its first N
 * and last N bytes, where N is the file's final byte, and then truncates that byte away. The file
 * is then loaded with PdfiumViewer, printed and removed. Any exception is written to the console,
 * the stream is closed and the file is deleted.
 */
using System;
using System.IO;
using PdfiumViewer;
using System.Drawing.Printing;

namespace pdfprinter
{
    class Program
    {
        /// <summary>
        /// Set only by the using statement below, which disposes it after printing.
        /// </summary>
        private static PdfDocument document;
        static void Main(string[] args)
        {
            int argsCount = 0;

            if (args.Length <= 0)
            {
                return;
            }
            argsCount = args.GetLength(0);
            // Exactly three arguments are required; any other count exits silently without
            // printing or deleting anything.
            if (argsCount != 3)
            {
                return;
            }
            Console.Write(argsCount);
            Console.Write(" args ->\n");
            Console.Write(args[0]);
            Console.Write("\n");
            Console.Write(args[1]);
            Console.Write("\n");
            Console.Write(args[2]);
            Console.Write("\n");
            string modeText = args[0];
            string printerName = args[1];
            string outputFile = args[2];
            int mode = 0;

            // A non-numeric mode leaves mode at 0, so the file is printed as it is with no
            // rewriting step.
            int.TryParse(modeText, out mode);
            FileStream fsSource = null;
            try
            {
                if (mode == 1)
                {
                    // FileShare.None keeps other processes from opening the file while its bytes
                    // are rewritten.
                    fsSource = new FileStream(outputFile,
                    FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                    long fileSize = fsSource.Length;
                    Console.Write("file size bytes\n");
                    Console.Write(fileSize);
                    byte[] lengthByte = new Byte[1];

                    // seek to -1 location
                    fsSource.Seek(fileSize - 1, SeekOrigin.Begin);
                    // The last byte holds the count N, from 0 to 255, of bytes to invert at each
                    // end. On an empty file the seek to -1 throws, and control goes to the catch.
                    fsSource.Read(lengthByte, 0, 1);
                    Console.Write("\nencyrpted bytes\n");
                    Console.Write(lengthByte[0]);
                    byte[] fileBytes = new Byte[lengthByte[0]];
                    long offset = 0;
                    Console.Write("\nseek to 0\n");
                    fsSource.Seek(0, SeekOrigin.Begin);
                    Console.Write("read buffer\n");
                    fsSource.Read(fileBytes, 0, lengthByte[0]);
                    for (; offset < lengthByte[0]; offset++)
                    {
                        // Bitwise NOT is its own inverse, so this undoes an earlier NOT on the
                        // head bytes.
                        fileBytes[offset] = (byte)~fileBytes[offset];
                    }
                    Console.Write("buffer decoded\n");
                    Console.Write("\nseek to 0\n");
                    fsSource.Seek(0, SeekOrigin.Begin);
                    Console.Write("seed back\n");
                    Console.Write(lengthByte[0]);
                    fsSource.Write(fileBytes, 0, lengthByte[0]);
                    Console.Write("seek to \n");
                    Console.Write(fileSize - 1 - lengthByte[0]);
                    // The tail block ends just before the count byte. With size 1000 and last byte
                    // 16, bytes 0 to 15 were inverted above, and here bytes 983 to 998 are
                    // inverted, starting at 1000 - 1 - 16 = 983.
                    fsSource.Seek(fileSize - 1 - lengthByte[0], SeekOrigin.Begin);

                    // set back the offset from the file size
                    Console.Write("\nread buffer\n");
                    fsSource.Read(fileBytes, 0, lengthByte[0]);
                    for (offset = 0; offset < lengthByte[0]; offset++)
                    {
                        fileBytes[offset] = (byte)~fileBytes[offset];
                    }
                    Console.Write("buffer decoded\n");
                    Console.Write("seek to \n");
                    Console.Write(fileSize - 1 - lengthByte[0]);
                    fsSource.Seek(fileSize - 1 - lengthByte[0], SeekOrigin.Begin);
                    Console.Write("seed back\n");
                    Console.Write(lengthByte[0]);
                    fsSource.Write(fileBytes, 0, lengthByte[0]);

                    // remove last 1 bytes
                    Console.Write("set length\n");
                    Console.Write(fileSize - 1);
                    // Dropping the count byte leaves a 999-byte file in that example.
                    fsSource.SetLength(fileSize - 1);
                    // Closing before PdfDocument.Load releases the FileShare.None lock on the
                    // file.
                    fsSource.Close();
                }
                using (document = PdfDocument.Load(outputFile))
                {
                    Console.Write("file\n");
                    Console.Write(outputFile);
                    using (var docToPrint = document.CreatePrintDocument(PdfPrintMode.CutMargin))
                    {
                        docToPrint.PrinterSettings.PrinterName = printerName;
                        docToPrint.DocumentName = "Welnetor Remote Job";
                        // StandardPrintController sends the job without showing a print status
                        // dialog.
                        docToPrint.PrintController = new StandardPrintController();
                        docToPrint.Print();
                        docToPrint.Dispose();
                    }
                    document.Dispose();
                }
                Console.Write("deleting file\n");
                Console.Write(outputFile);
                Console.Write("\n");
                // The file is deleted only after Print returns.
                File.Delete(outputFile);
            }
            catch (Exception e)
            {
                Console.Write(e);
                Console.Write("\n");
                fsSource?.Close();
                // The file is removed on failure too. fsSource is still null if the error came
                // outside mode 1 or before the stream was opened.
                File.Delete(outputFile);
            }
        }
    }
}
