/*
 * Tests for pdfprinter.exe that print to a real CUPS queue and check the outcome through lpstat
 * and the CUPS spool folder. TwoPagePdf builds a minimal valid PDF in memory, Jobs lists job ids
 * before and after a run, and the difference shows whether a job was added.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Xunit;

namespace Tests
{
    /// <summary>Prints to the CUPS queue that the README's install step makes.</summary>
    public class PdfPrinterTests
    {
        const string Queue = "RemotePrinter";
        static readonly string PdfPrinter = Programs.Exe("pdfprinter", "pdfprinter.exe");

        /// <summary>A PDF of two pages, each with a filled square.</summary>
        static byte[] TwoPagePdf()
        {
            // Both pages share content stream 5, so the PDF has five objects and a cross-reference
            // table of six entries, counting the free entry 0.
            string[] objects =
            {
                "<</Type/Catalog/Pages 2 0 R>>",
                "<</Type/Pages/Kids[3 0 R 4 0 R]/Count 2>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]/Contents 5 0 R>>",
                "<</Type/Page/Parent 2 0 R/MediaBox[0 0 200 200]/Contents 5 0 R>>",
                "<</Length 27>>stream\n0 0 1 rg 20 20 100 100 re f\nendstream"
            };
            var pdf = new StringBuilder("%PDF-1.4\n");
            var xref = new StringBuilder("xref\n0 6\n0000000000 65535 f \n");
            for (int i = 0; i < objects.Length; i++)
            {
                // The entry records the object's offset before it is appended; since all text is
                // ASCII, StringBuilder length equals byte offset, so object 1 starts at 9, just
                // after "%PDF-1.4\n".
                xref.AppendFormat("{0:D10} 00000 n \n", pdf.Length);
                pdf.AppendFormat("{0} 0 obj\n{1}\nendobj\n", i + 1, objects[i]);
            }
            // startxref must point at the "xref" keyword, which begins right after the last
            // object.
            int start = pdf.Length;
            pdf.Append(xref).AppendFormat("trailer\n<</Size 6/Root 1 0 R>>\nstartxref\n{0}\n%%EOF\n", start);
            return Encoding.ASCII.GetBytes(pdf.ToString());
        }

        static string[] Jobs(string which)
        {
            // -W chooses between completed and all jobs; each output line begins with the job id,
            // such as "RemotePrinter-12".
            var lpstat = Process.Start(new ProcessStartInfo("lpstat", "-W " + which + " -o " + Queue) { UseShellExecute = false, RedirectStandardOutput = true });
            string output = lpstat.StandardOutput.ReadToEnd();
            lpstat.WaitForExit();
            return output.Split('\n').Where(line => line.Length > 0).Select(line => line.Split(' ')[0]).ToArray();
        }

        static string TempFile(byte[] content)
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".pdf");
            File.WriteAllBytes(file, content);
            return file;
        }

        [Fact]
        public void Mode1RestoresThenPrintsEveryPageAndDeletesTheFile()
        {
            byte[] pdf = TwoPagePdf();
            const int n = 16;
            // The file sent holds the PDF with its first 16 and last 16 bytes bitwise inverted,
            // followed by one byte giving that count; mode 1 has to undo this before the job can
            // show two pages.
            byte[] sent = pdf.Concat(new byte[] { n }).ToArray();
            for (int i = 0; i < n; i++)
            {
                sent[i] = (byte)~sent[i];
                sent[pdf.Length - 1 - i] = (byte)~sent[pdf.Length - 1 - i];
            }
            string file = TempFile(sent);
            string[] before = Jobs("completed");

            Programs.Run(PdfPrinter, Path.GetTempPath(), "1", Queue, file);

            Assert.False(File.Exists(file));
            string[] added = null;
            Assert.True(Programs.WaitFor(() => (added = Jobs("completed").Except(before).ToArray()).Length > 0), "no completed job");
            string job = Assert.Single(added);
            // The number after "RemotePrinter-" names the spool file: job 12 is read from
            // /var/spool/cups/d00012-001.
            string spooled = File.ReadAllText("/var/spool/cups/d" + int.Parse(job.Substring(Queue.Length + 1)).ToString("D5") + "-001");
            Assert.Contains("%%Pages: 2\n", spooled);
        }

        [Fact]
        public void AFileThatIsNoPdfPrintsNothingAndIsDeleted()
        {
            string file = TempFile(Encoding.ASCII.GetBytes("this is not a PDF"));
            string[] before = Jobs("all");

            string output = Programs.Run(PdfPrinter, Path.GetTempPath(), "0", Queue, file);

            Assert.Contains("Cannot load PDF file", output);
            Assert.False(File.Exists(file));
            // Comparing all jobs, not only completed ones, shows that no job was even queued for
            // the bad file.
            Assert.Equal(before, Jobs("all"));
        }

        [Fact]
        public void TwoArgumentsLeaveTheFileAsItWas()
        {
            byte[] pdf = TwoPagePdf();
            string file = TempFile(pdf);

            // Without a mode argument, the queue and file are the only two arguments, and the file
            // must stay byte for byte as it was.
            Programs.Run(PdfPrinter, Path.GetTempPath(), Queue, file);

            Assert.Equal(pdf, File.ReadAllBytes(file));
            File.Delete(file);
        }
    }
}
