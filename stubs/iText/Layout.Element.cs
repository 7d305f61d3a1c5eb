// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// The elements only record what was set on them; iText.Layout.Document lays them out and draws
// them with PDFsharp when it is closed.

using System.Collections.Generic;
using iText.IO.Image;
using iText.Kernel.Font;
using iText.Layout.Properties;

namespace iText.Layout.Element
{
    public interface IBlockElement
    {
    }

    public interface ILeafElement
    {
    }

    public class Text : ILeafElement
    {
        internal readonly string Value;
        internal PdfFont Font;
        internal float? FontSize;
        internal bool Underline;

        public Text(string text)
        {
            Value = text ?? "";
        }

        // LEFT, the only value there is, is also the default, so nothing needs recording.
        public Text SetTextAlignment(TextAlignment? alignment)
        {
            return this;
        }

        public Text SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }

        public Text SetFont(PdfFont font)
        {
            Font = font;
            return this;
        }

        public Text SetUnderline()
        {
            Underline = true;
            return this;
        }
    }

    // Font and size set on a paragraph apply to its texts that have none of their own.
    public class Paragraph : IBlockElement
    {
        internal readonly List<Text> Texts = new List<Text>();
        internal PdfFont Font;
        internal float? FontSize;

        public Paragraph()
        {
        }

        public Paragraph(string text)
        {
            Texts.Add(new Text(text));
        }

        // Text is the only leaf element a paragraph takes here.
        public Paragraph Add(ILeafElement element)
        {
            Texts.Add((Text)element);
            return this;
        }

        public Paragraph SetFontSize(float fontSize)
        {
            FontSize = fontSize;
            return this;
        }

        public Paragraph SetFont(PdfFont font)
        {
            Font = font;
            return this;
        }
    }

    // Cells fill the rows left to right; all columns get the same width.
    public class Table : IBlockElement
    {
        internal readonly int NumColumns;
        internal readonly List<Cell> Cells = new List<Cell>();
        internal float? Width;
        internal HorizontalAlignment? Alignment;

        // largeTable makes no difference here: the table is laid out when the document is closed.
        public Table(int numColumns, bool largeTable)
        {
            NumColumns = numColumns;
        }

        public Table SetHorizontalAlignment(HorizontalAlignment? alignment)
        {
            Alignment = alignment;
            return this;
        }

        public Table SetWidth(float width)
        {
            Width = width;
            return this;
        }

        public Table AddCell(Cell cell)
        {
            Cells.Add(cell);
            return this;
        }
    }

    // Each cell takes one column of one row; the program only makes 1 x 1 cells.
    public class Cell
    {
        internal readonly List<IBlockElement> Blocks = new List<IBlockElement>();

        public Cell(int rowspan, int colspan)
        {
        }

        // LEFT, the only value there is, is also the default, so nothing needs recording.
        public Cell SetTextAlignment(TextAlignment? alignment)
        {
            return this;
        }

        public Cell Add(IBlockElement element)
        {
            Blocks.Add(element);
            return this;
        }
    }

    public class Image
    {
        internal readonly ImageData Data;
        internal float? Width;
        internal HorizontalAlignment? Alignment;

        public Image(ImageData data)
        {
            Data = data;
        }

        // The height follows from the image's proportions.
        public Image SetWidth(float width)
        {
            Width = width;
            return this;
        }

        public Image SetHorizontalAlignment(HorizontalAlignment? alignment)
        {
            Alignment = alignment;
            return this;
        }
    }
}
