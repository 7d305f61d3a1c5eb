// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML.
using System;
using System.Globalization;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>A rectangle of cells on one sheet, from row Top, column Left to row Bottom, column
    /// Right (counted from 1). A whole row spans every column, a whole column every row.</summary>
    public class Range
    {
        private readonly IXLWorksheet sheet;

        internal Range(IXLWorksheet sheet, int top, int left, int bottom, int right)
        {
            this.sheet = sheet;
            Top = top;
            Left = left;
            Bottom = bottom;
            Right = right;
        }

        internal int Top { get; }
        internal int Left { get; }
        internal int Bottom { get; }
        internal int Right { get; }

        /// <summary>The cell at a row and column counted from this range's top-left cell: a <see cref="Range"/>.</summary>
        public dynamic this[object RowIndex, object ColumnIndex]
        {
            get
            {
                int row = Top + Convert.ToInt32(RowIndex) - 1;
                int column = Left + Convert.ToInt32(ColumnIndex) - 1;
                return new Range(sheet, row, column, row, column);
            }
        }

        public Range Cells
        {
            get { return this; }
        }

        /// <summary>The number of the first row.</summary>
        public int Row
        {
            get { return Top; }
        }

        public Range EntireRow
        {
            get { return new Range(sheet, Top, 1, Bottom, XLHelper.MaxColumnNumber); }
        }

        public Range EntireColumn
        {
            get { return new Range(sheet, 1, Left, XLHelper.MaxRowNumber, Right); }
        }

        public Font Font
        {
            get { return new Font(Style); }
        }

        public Interior Interior
        {
            get { return new Interior(Style); }
        }

        public Borders Borders
        {
            get { return new Borders(Style); }
        }

        /// <summary>
        /// Get (one cell only): a double for a number or a date (OLE automation date), a string for
        /// text, a bool for TRUE/FALSE, null for an empty cell.
        /// Set: a 2-D array fills the range from its top-left cell, as far as both reach (cells of
        /// the range beyond the array are left as they are, array items beyond the range are
        /// dropped); any other value goes into every cell. Strings are stored as text as given,
        /// numbers as numbers; null or "" empties the cell.
        /// </summary>
        public object Value2
        {
            get
            {
                if (Top != Bottom || Left != Right)
                    throw new NotSupportedException("Reading Value2 of more than one cell is not supported.");
                object value = sheet.Cell(Top, Left).Value;
                switch (value)
                {
                    case string text:
                        return text.Length == 0 ? null : text;
                    case DateTime date:
                        return date.ToOADate();
                    case TimeSpan time:
                        return time.TotalDays;
                    case bool flag:
                        return flag;
                    default:
                        return Convert.ToDouble(value, CultureInfo.InvariantCulture);
                }
            }
            set
            {
                if (value is Array array && array.Rank == 2)
                {
                    int rows = Math.Min(array.GetLength(0), Bottom - Top + 1);
                    int columns = Math.Min(array.GetLength(1), Right - Left + 1);
                    for (int r = 0; r < rows; r++)
                        for (int c = 0; c < columns; c++)
                            SetCell(sheet.Cell(Top + r, Left + c), array.GetValue(array.GetLowerBound(0) + r, array.GetLowerBound(1) + c));
                }
                else
                {
                    for (int row = Top; row <= Bottom; row++)
                        for (int column = Left; column <= Right; column++)
                            SetCell(sheet.Cell(row, column), value);
                }
            }
        }

        /// <summary>Fits the width of each whole column, or the height of each whole row, to its contents.</summary>
        public void AutoFit()
        {
            if (Top == 1 && Bottom == XLHelper.MaxRowNumber)
                sheet.Columns(Left, Right).AdjustToContents();
            else if (Left == 1 && Right == XLHelper.MaxColumnNumber)
                sheet.Rows(Top, Bottom).AdjustToContents();
            else
                throw new InvalidOperationException("AutoFit needs whole rows or whole columns (EntireRow, EntireColumn).");
        }

        /// <summary>
        /// Only the search the code makes: Find("*", …, xlByRows, xlPrevious, …), any value searched
        /// backwards by rows from the top-left cell, which gives the last cell holding a value (the
        /// rightmost one of the lowest row). Null when no cell holds a value.
        /// </summary>
        public Range Find(object What, object After, object LookIn, object LookAt, object SearchOrder,
            XlSearchDirection SearchDirection, object MatchCase, object MatchByte, object SearchFormat)
        {
            if (!"*".Equals(What) || !XlSearchOrder.xlByRows.Equals(SearchOrder) || SearchDirection != XlSearchDirection.xlPrevious)
                throw new NotSupportedException("Only Find(\"*\", …, xlByRows, xlPrevious, …) is supported.");
            IXLCell last = sheet.Range(Top, Left, Bottom, Right).CellsUsed(XLCellsUsedOptions.Contents)
                .OrderBy(cell => cell.Address.RowNumber)
                .ThenBy(cell => cell.Address.ColumnNumber)
                .LastOrDefault();
            if (last == null)
                return null;
            return new Range(sheet, last.Address.RowNumber, last.Address.ColumnNumber, last.Address.RowNumber, last.Address.ColumnNumber);
        }

        /// <summary>The style of these cells; for whole rows or columns the style of the rows or columns themselves.</summary>
        private IXLStyle Style
        {
            get
            {
                bool wholeRows = Left == 1 && Right == XLHelper.MaxColumnNumber;
                bool wholeColumns = Top == 1 && Bottom == XLHelper.MaxRowNumber;
                if (wholeRows && wholeColumns)
                    return sheet.Style;
                if (wholeRows)
                    return sheet.Rows(Top, Bottom).Style;
                if (wholeColumns)
                    return sheet.Columns(Left, Right).Style;
                return sheet.Range(Top, Left, Bottom, Right).Style;
            }
        }

        private static void SetCell(IXLCell cell, object value)
        {
            if (value == null || value is string text && text.Length == 0)
                cell.Clear(XLClearOptions.Contents);
            else
                cell.SetValue(value);
        }
    }
}
