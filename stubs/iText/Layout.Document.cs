// Stand-in for iText 7 (not available here) that hands the writing on to PDFsharp.
// Document collects the elements; Close() lays them out top-down on A4 pages with PDFsharp and
// writes the file. Sizes follow iText's defaults: 36 pt page margins, 12 pt text, paragraphs with
// 4 pt above and below and lines 1.35 times the font size, tab stops every 50 pt, table cells with
// a 0.5 pt border and 2 pt padding.

using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using iText.Kernel.Font;
using iText.Layout.Element;
using iText.Layout.Properties;
using PdfSharp.Drawing;
using PdfSharp.Pdf;

namespace iText.Layout
{
    public class Document
    {
        private readonly iText.Kernel.Pdf.PdfDocument pdf;
        private readonly List<object> elements = new List<object>();

        public Document(iText.Kernel.Pdf.PdfDocument pdfDoc)
        {
            pdf = pdfDoc;
        }

        /// <summary>
        /// Elements are only stored here and drawn all together by Close, whereas iText's Document
        /// lays out each element as it is added.
        /// </summary>
        public Document Add(IBlockElement element)
        {
            elements.Add(element);
            return this;
        }

        public Document Add(Image image)
        {
            elements.Add(image);
            return this;
        }

        /// <summary>
        /// The PDF file is created only here, at the path the PdfWriter was given; iText's
        /// PdfWriter opens its output file when it is constructed.
        /// </summary>
        public void Close()
        {
            using (PdfSharp.Pdf.PdfDocument output = new PdfSharp.Pdf.PdfDocument())
            {
                Renderer renderer = new Renderer(output);
                foreach (object element in elements)
                {
                    // Only Paragraph, Table and Image are drawn; any other block element makes
                    // Close throw NotSupportedException, where iText would lay it out.
                    if (element is Paragraph paragraph) renderer.DrawParagraph(paragraph);
                    else if (element is Table table) renderer.DrawTable(table);
                    else if (element is Image image) renderer.DrawImage(image);
                    else throw new NotSupportedException(element.GetType().Name);
                }
                renderer.Finish();
                output.Save(pdf.Writer.Path);
            }
        }

        // One piece of text on a line, in one font, starting X points from the line's left edge.
        private sealed class Piece
        {
            public string Text;
            public XFont Font;
            public double Size, X, Width;
            public bool Underline;
        }

        private sealed class Line
        {
            public readonly List<Piece> Pieces = new List<Piece>();
            public double X;          // where the next piece goes
            public double MaxSize;    // largest font size on the line
            public bool AfterTab;
            public double Height => MaxSize * Renderer.Leading;
        }

        private sealed class Renderer
        {
            public const double Leading = 1.35;
            private const double PageWidth = 595, PageHeight = 842, Margin = 36;
            private const double ContentWidth = PageWidth - 2 * Margin, Bottom = PageHeight - Margin;
            private const double ParagraphMargin = 4, CellPadding = 2, CellBorder = 0.5, TabStop = 50;
            private const float DefaultFontSize = 12;
            private static readonly Regex Tokens = new Regex("\n|\t| +|[^\n\t ]+");

            private readonly PdfSharp.Pdf.PdfDocument output;
            private readonly Dictionary<string, XFont> fonts = new Dictionary<string, XFont>();
            private XGraphics gfx;
            private double y;

            public Renderer(PdfSharp.Pdf.PdfDocument output)
            {
                this.output = output;
                NewPage();
            }

            public void Finish()
            {
                gfx.Dispose();
            }

            private void NewPage()
            {
                gfx?.Dispose();
                PdfPage page = output.AddPage();
                page.Width = XUnit.FromPoint(PageWidth);
                page.Height = XUnit.FromPoint(PageHeight);
                gfx = XGraphics.FromPdfPage(page);
                y = Margin;
            }

            // Starts a new page when the given height no longer fits (unless the page is still empty).
            private void MakeRoom(double height)
            {
                if (y + height > Bottom && y > Margin)
                {
                    NewPage();
                }
            }

            public void DrawParagraph(Paragraph paragraph)
            {
                y += ParagraphMargin;
                foreach (Line line in LayOut(paragraph, ContentWidth))
                {
                    MakeRoom(line.Height);
                    DrawLine(line, Margin, y);
                    y += line.Height;
                }
                y += ParagraphMargin;
            }

            // Rows are not split: a row that does not fit goes to the next page.
            public void DrawTable(Table table)
            {
                double width = table.Width ?? ContentWidth;
                // Only CENTER moves the table; any other alignment, RIGHT included, leaves it at
                // the left margin, while iText puts a right-aligned table against the right
                // margin.
                double left = Margin + (table.Alignment == HorizontalAlignment.CENTER ? (ContentWidth - width) / 2 : 0);
                double columnWidth = width / table.NumColumns;
                double textWidth = columnWidth - 2 * CellPadding;
                XPen border = new XPen(XColors.Black, CellBorder);
                for (int first = 0; first < table.Cells.Count; first += table.NumColumns)
                {
                    int count = Math.Min(table.NumColumns, table.Cells.Count - first);
                    List<List<Line>>[] content = new List<List<Line>>[count];
                    double rowHeight = 0;
                    for (int i = 0; i < count; i++)
                    {
                        content[i] = new List<List<Line>>();
                        double height = 2 * CellPadding;
                        foreach (IBlockElement block in table.Cells[first + i].Blocks)
                        {
                            // A cell's blocks must be paragraphs: any other block element throws
                            // InvalidCastException here, though iText cells take any block
                            // element.
                            List<Line> lines = LayOut((Paragraph)block, textWidth);
                            content[i].Add(lines);
                            height += 2 * ParagraphMargin;
                            foreach (Line line in lines) height += line.Height;
                        }
                        rowHeight = Math.Max(rowHeight, height);
                    }
                    MakeRoom(rowHeight);
                    for (int i = 0; i < count; i++)
                    {
                        double x = left + i * columnWidth;
                        gfx.DrawRectangle(border, x, y, columnWidth, rowHeight);
                        double top = y + CellPadding;
                        foreach (List<Line> lines in content[i])
                        {
                            top += ParagraphMargin;
                            foreach (Line line in lines)
                            {
                                DrawLine(line, x + CellPadding, top);
                                top += line.Height;
                            }
                            top += ParagraphMargin;
                        }
                    }
                    y += rowHeight;
                }
            }

            // If PDFsharp cannot read the image, its space is kept empty.
            public void DrawImage(Image image)
            {
                XImage picture = null;
                double pixelWidth = 0, pixelHeight = 0;
                try
                {
                    // iText would already throw in ImageDataFactory.Create for bytes it cannot
                    // read; that stub's Create keeps any bytes, so unreadable ones only come to
                    // light here.
                    picture = XImage.FromStream(new MemoryStream(image.Data.Bytes));
                    pixelWidth = picture.PixelWidth;
                    pixelHeight = picture.PixelHeight;
                }
                catch (Exception)
                {
                    try
                    {
                        using (System.Drawing.Image bitmap = System.Drawing.Image.FromStream(new MemoryStream(image.Data.Bytes)))
                        {
                            pixelWidth = bitmap.Width;
                            pixelHeight = bitmap.Height;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                double width = image.Width ?? pixelWidth;
                double height = pixelWidth > 0 ? width * pixelHeight / pixelWidth : 0;
                // As with tables, only CENTER moves the image; a right-aligned image stays at the
                // left margin, unlike iText.
                double x = Margin + (image.Alignment == HorizontalAlignment.CENTER ? (ContentWidth - width) / 2 : 0);
                MakeRoom(height);
                if (picture != null)
                {
                    gfx.DrawImage(picture, x, y, width, height);
                }
                y += height;
            }

            // Breaks a paragraph into lines no wider than width: at "\n", and between words where the
            // next word would not fit (a word longer than a whole line is broken between letters).
            // A trailing "\n" does not start another line; an empty paragraph has no lines.
            private List<Line> LayOut(Paragraph paragraph, double width)
            {
                List<Line> lines = new List<Line>();
                Line line = new Line();
                bool wrapped = false, endedByNewLine = false;
                foreach (Text text in paragraph.Texts)
                {
                    double size = text.FontSize ?? paragraph.FontSize ?? DefaultFontSize;
                    XFont font = GetFont(text.Font ?? paragraph.Font ?? PdfFontFactory.LastCreated, size);
                    foreach (Match match in Tokens.Matches(text.Value))
                    {
                        string token = match.Value;
                        endedByNewLine = false;
                        line.MaxSize = Math.Max(line.MaxSize, size);
                        if (token == "\n")
                        {
                            lines.Add(line);
                            line = new Line();
                            wrapped = false;
                            endedByNewLine = true;
                        }
                        else if (token == "\t")
                        {
                            line.X = (Math.Floor(line.X / TabStop) + 1) * TabStop;
                            line.AfterTab = true;
                        }
                        else if (token[0] == ' ')
                        {
                            if (!(wrapped && line.Pieces.Count == 0))
                            {
                                Append(line, token, font, size, text.Underline);
                            }
                        }
                        else
                        {
                            if (line.X > 0 && line.X + Measure(token, font) > width)
                            {
                                lines.Add(TrimEnd(line));
                                line = new Line { MaxSize = size };
                                wrapped = true;
                            }
                            while (token.Length > 1 && Measure(token, font) > width)
                            {
                                int n = token.Length - 1;
                                while (n > 1 && Measure(token.Substring(0, n), font) > width) n--;
                                Append(line, token.Substring(0, n), font, size, text.Underline);
                                lines.Add(line);
                                line = new Line { MaxSize = size };
                                token = token.Substring(n);
                            }
                            Append(line, token, font, size, text.Underline);
                        }
                    }
                }
                if (!endedByNewLine && line.X > 0)
                {
                    lines.Add(line);
                }
                return lines;
            }

            private void Append(Line line, string token, XFont font, double size, bool underline)
            {
                double width = Measure(token, font);
                Piece last = line.Pieces.Count > 0 ? line.Pieces[line.Pieces.Count - 1] : null;
                if (last != null && !line.AfterTab && last.Font == font && last.Size == size && last.Underline == underline)
                {
                    last.Text += token;
                    last.Width += width;
                }
                else
                {
                    line.Pieces.Add(new Piece { Text = token, Font = font, Size = size, X = line.X, Width = width, Underline = underline });
                }
                line.X += width;
                line.AfterTab = false;
            }

            // Drops the spaces at the end of a line that was broken between words.
            private Line TrimEnd(Line line)
            {
                Piece last = line.Pieces.Count > 0 ? line.Pieces[line.Pieces.Count - 1] : null;
                if (last != null)
                {
                    last.Text = last.Text.TrimEnd(' ');
                    last.Width = Measure(last.Text, last.Font);
                }
                return line;
            }

            // The baseline sits so that the glyphs (about 0.8 of the size above it and 0.2 below)
            // are centred in the line's height.
            private void DrawLine(Line line, double left, double top)
            {
                double baseline = top + (line.Height - line.MaxSize) / 2 + 0.8 * line.MaxSize;
                foreach (Piece piece in line.Pieces)
                {
                    if (piece.Font == null) continue;
                    gfx.DrawString(piece.Text, piece.Font, XBrushes.Black, left + piece.X, baseline);
                    if (piece.Underline)
                    {
                        double under = baseline + 0.1 * piece.Size;
                        gfx.DrawLine(new XPen(XColors.Black, 0.05 * piece.Size), left + piece.X, under, left + piece.X + piece.Width, under);
                    }
                }
            }

            private double Measure(string text, XFont font)
            {
                return font == null || text.Length == 0 ? 0 : gfx.MeasureString(text, font).Width;
            }

            // Text with no font at all (no font was ever created) takes up its lines but is not drawn.
            private XFont GetFont(PdfFont font, double size)
            {
                if (font == null) return null;
                string key = font.FamilyName + "/" + size;
                if (!fonts.TryGetValue(key, out XFont xfont))
                {
                    xfont = new XFont(font.FamilyName, size, XFontStyleEx.Regular, new XPdfFontOptions(PdfFontEncoding.Unicode));
                    fonts[key] = xfont;
                }
                return xfont;
            }
        }
    }
}
