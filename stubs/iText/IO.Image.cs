// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// ImageData only keeps the encoded image bytes; PDFsharp decodes them when the document is written.

namespace iText.IO.Image
{
    public class ImageData
    {
        internal readonly byte[] Bytes;

        internal ImageData(byte[] bytes)
        {
            Bytes = bytes;
        }
    }

    public static class ImageDataFactory
    {
        public static ImageData Create(byte[] bytes)
        {
            return new ImageData(bytes);
        }
    }
}
