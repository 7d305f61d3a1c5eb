// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// PdfWriter only remembers the path; the file is written by iText.Layout.Document.Close().

namespace iText.Kernel.Pdf
{
    public class PdfWriter
    {
        internal readonly string Path;

        public PdfWriter(string path)
        {
            Path = path;
        }
    }

    public class PdfDocument
    {
        internal readonly PdfWriter Writer;

        public PdfDocument(PdfWriter writer)
        {
            Writer = writer;
        }
    }
}
