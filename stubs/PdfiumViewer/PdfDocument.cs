// Stand-in for the PdfiumViewer library, which NuGet does not serve: only the members that
// pdfprinter calls. It renders with pdfium from the bblanchon.PDFium.Linux package.
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Printing;
using System.Runtime.InteropServices;

namespace PdfiumViewer
{
    public enum PdfPrintMode
    {
        /// <summary>Each PDF page is drawn over the whole printed page; the printer's margins cut it.</summary>
        CutMargin
    }

    public class PdfDocument : IDisposable
    {
        private IntPtr document;

        private PdfDocument(IntPtr document)
        {
            this.document = document;
        }

        /// <summary>Opens the PDF file; throws when pdfium can't load it.</summary>
        public static PdfDocument Load(string path)
        {
            Native.FPDF_InitLibrary();
            IntPtr document = Native.FPDF_LoadDocument(path, null);
            if (document == IntPtr.Zero)
                throw new Exception("Cannot load PDF file " + path + " (pdfium error " + Native.FPDF_GetLastError() + ")");
            return new PdfDocument(document);
        }

        /// <summary>Prints one page for each PDF page, each page rendered over the printed page's bounds.</summary>
        public PrintDocument CreatePrintDocument(PdfPrintMode printMode)
        {
            // printMode is ignored; CutMargin is the only mode this stub defines, and each page is
            // drawn over e.PageBounds.
            return new PdfPrintDocument(this);
        }

        public void Dispose()
        {
            if (document != IntPtr.Zero)
                Native.FPDF_CloseDocument(document);
            document = IntPtr.Zero;
        }

        private class PdfPrintDocument : PrintDocument
        {
            private readonly PdfDocument owner;
            private int pageIndex;

            public PdfPrintDocument(PdfDocument owner)
            {
                this.owner = owner;
            }

            protected override void OnPrintPage(PrintPageEventArgs e)
            {
                IntPtr page = Native.FPDF_LoadPage(owner.document, pageIndex);
                // Two pixels a point: 144 dpi.
                int width = (int)(Native.FPDF_GetPageWidthF(page) * 2);
                int height = (int)(Native.FPDF_GetPageHeightF(page) * 2);
                // Pages are rendered to a fixed 144 dpi bitmap whatever the printer's resolution,
                // not at the printer's own resolution.
                IntPtr bitmap = Native.FPDFBitmap_Create(width, height, 0);
                try
                {
                    Native.FPDFBitmap_FillRect(bitmap, 0, 0, width, height, 0xFFFFFFFF);
                    Native.FPDF_RenderPageBitmap(bitmap, page, 0, 0, width, height, 0, Native.FPDF_PRINTING);
                    using (var image = new Bitmap(width, height, Native.FPDFBitmap_GetStride(bitmap), PixelFormat.Format32bppRgb, Native.FPDFBitmap_GetBuffer(bitmap)))
                        e.Graphics.DrawImage(image, e.PageBounds);
                }
                finally
                {
                    Native.FPDFBitmap_Destroy(bitmap);
                    Native.FPDF_ClosePage(page);
                }
                e.HasMorePages = ++pageIndex < Native.FPDF_GetPageCount(owner.document);
                base.OnPrintPage(e);
            }
        }
    }

    internal static class Native
    {
        public const int FPDF_PRINTING = 0x800;

        [DllImport("pdfium")]
        public static extern void FPDF_InitLibrary();

        [DllImport("pdfium")]
        public static extern IntPtr FPDF_LoadDocument(string filePath, string password);

        [DllImport("pdfium")]
        public static extern ulong FPDF_GetLastError();

        [DllImport("pdfium")]
        public static extern int FPDF_GetPageCount(IntPtr document);

        [DllImport("pdfium")]
        public static extern IntPtr FPDF_LoadPage(IntPtr document, int pageIndex);

        [DllImport("pdfium")]
        public static extern float FPDF_GetPageWidthF(IntPtr page);

        [DllImport("pdfium")]
        public static extern float FPDF_GetPageHeightF(IntPtr page);

        [DllImport("pdfium")]
        public static extern void FPDF_RenderPageBitmap(IntPtr bitmap, IntPtr page, int startX, int startY, int sizeX, int sizeY, int rotate, int flags);

        [DllImport("pdfium")]
        public static extern void FPDF_ClosePage(IntPtr page);

        [DllImport("pdfium")]
        public static extern void FPDF_CloseDocument(IntPtr document);

        [DllImport("pdfium")]
        public static extern IntPtr FPDFBitmap_Create(int width, int height, int alpha);

        // FPDF_DWORD is a C unsigned long: 64 bits on linux-x64 and linux-arm64.
        [DllImport("pdfium")]
        public static extern bool FPDFBitmap_FillRect(IntPtr bitmap, int left, int top, int width, int height, ulong color);

        [DllImport("pdfium")]
        public static extern IntPtr FPDFBitmap_GetBuffer(IntPtr bitmap);

        [DllImport("pdfium")]
        public static extern int FPDFBitmap_GetStride(IntPtr bitmap);

        [DllImport("pdfium")]
        public static extern void FPDFBitmap_Destroy(IntPtr bitmap);
    }
}
