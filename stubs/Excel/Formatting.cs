// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The font of a range.</summary>
    public class Font
    {
        private readonly IXLStyle style;

        internal Font(IXLStyle style)
        {
            this.style = style;
        }

        public bool Bold
        {
            get { return style.Font.Bold; }
            set { style.Font.Bold = value; }
        }

        /// <summary>In points.</summary>
        public double Size
        {
            get { return style.Font.FontSize; }
            set { style.Font.FontSize = value; }
        }
    }

    /// <summary>The fill of a range.</summary>
    public class Interior
    {
        private readonly IXLStyle style;

        internal Interior(IXLStyle style)
        {
            this.style = style;
        }

        /// <summary>An OLE colour, 0x00BBGGRR, as ColorTranslator.ToOle gives; set, it fills the cells with it.</summary>
        public int Color
        {
            get
            {
                System.Drawing.Color color = style.Fill.BackgroundColor.Color;
                return color.R | color.G << 8 | color.B << 16;
            }
            set { style.Fill.BackgroundColor = XLColor.FromArgb(value & 0xFF, (value >> 8) & 0xFF, (value >> 16) & 0xFF); }
        }
    }

    /// <summary>
    /// The borders of a range: every edge of every cell, inside ones included, as in Excel. Both
    /// properties only draw: setting either one draws a continuous line (LineStyle at thin weight,
    /// Weight at that weight).
    /// </summary>
    public class Borders
    {
        private readonly IXLStyle style;

        internal Borders(IXLStyle style)
        {
            this.style = style;
        }

        public XlLineStyle LineStyle
        {
            set { Draw(XLBorderStyleValues.Thin); }
        }

        /// <summary>Excel's XlBorderWeight: 1 hairline, 2 thin, -4138 medium, 4 thick.</summary>
        public double Weight
        {
            set
            {
                switch ((int)value)
                {
                    case 1: Draw(XLBorderStyleValues.Hair); break;
                    case 2: Draw(XLBorderStyleValues.Thin); break;
                    case -4138: Draw(XLBorderStyleValues.Medium); break;
                    case 4: Draw(XLBorderStyleValues.Thick); break;
                    default: throw new ArgumentOutOfRangeException(nameof(value), value, "Not an XlBorderWeight.");
                }
            }
        }

        private void Draw(XLBorderStyleValues line)
        {
            style.Border.TopBorder = line;
            style.Border.BottomBorder = line;
            style.Border.LeftBorder = line;
            style.Border.RightBorder = line;
        }
    }
}
