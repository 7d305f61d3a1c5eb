// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML.
using System;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>What a worksheet offers; <see cref="Worksheet"/> is the only kind there is.</summary>
    public interface _Worksheet
    {
        string Name { get; set; }

        /// <summary>Every cell of the sheet.</summary>
        Range Cells { get; }

        /// <summary>From the first to the last cell that holds a value or a format.</summary>
        Range UsedRange { get; }

        /// <summary><c>Range[cell1, cell2]</c>: the range between two cells.</summary>
        RangeIndexer Range { get; }

        /// <summary>The range between two cells, as <c>Range[cell1, cell2]</c>.</summary>
        Range get_Range(object Cell1, object Cell2);
    }

    /// <summary>One sheet of a workbook.</summary>
    public class Worksheet : _Worksheet
    {
        private readonly IXLWorksheet sheet;

        internal Worksheet(IXLWorksheet sheet)
        {
            this.sheet = sheet;
        }

        public string Name
        {
            get { return sheet.Name; }
            set { sheet.Name = value; }
        }

        public Range Cells
        {
            get { return new Range(sheet, 1, 1, XLHelper.MaxRowNumber, XLHelper.MaxColumnNumber); }
        }

        /// <summary>Starts at the first used cell, not at A1, as in Excel; on an empty sheet it is A1.</summary>
        public Range UsedRange
        {
            get
            {
                IXLRange used = sheet.RangeUsed(XLCellsUsedOptions.All);
                if (used == null)
                    return new Range(sheet, 1, 1, 1, 1);
                return new Range(sheet, used.RangeAddress.FirstAddress.RowNumber, used.RangeAddress.FirstAddress.ColumnNumber,
                    used.RangeAddress.LastAddress.RowNumber, used.RangeAddress.LastAddress.ColumnNumber);
            }
        }

        public RangeIndexer Range
        {
            get { return new RangeIndexer(this); }
        }

        /// <summary>The smallest range holding both cells; each argument is a range, such as <c>Cells[r, c]</c>.</summary>
        public Range get_Range(object Cell1, object Cell2)
        {
            var first = (Range)Cell1;
            var second = (Range)Cell2;
            return new Range(sheet,
                Math.Min(first.Top, second.Top), Math.Min(first.Left, second.Left),
                Math.Max(first.Bottom, second.Bottom), Math.Max(first.Right, second.Right));
        }
    }

    /// <summary>What <c>Worksheet.Range</c> returns. Excel's Range is a property with arguments,
    /// which C# cannot declare, so the property returns this and its indexer takes the arguments.</summary>
    public class RangeIndexer
    {
        private readonly Worksheet sheet;

        internal RangeIndexer(Worksheet sheet)
        {
            this.sheet = sheet;
        }

        public Range this[object Cell1, object Cell2]
        {
            get { return sheet.get_Range(Cell1, Cell2); }
        }
    }
}
