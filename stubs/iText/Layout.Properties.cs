// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// Only the values the program uses are declared.

namespace iText.Layout.Properties
{
    // LEFT is also what text gets when no alignment is set.
    public enum TextAlignment
    {
        LEFT
    }

    // An element with no horizontal alignment sits at the left margin.
    public enum HorizontalAlignment
    {
        CENTER
    }
}
