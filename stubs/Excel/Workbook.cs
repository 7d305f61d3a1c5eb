// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML.
using System;
using System.Linq;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>What a workbook offers; <see cref="Workbook"/> is the only kind there is.</summary>
    public interface _Workbook
    {
        /// <summary>The active worksheet, a <see cref="Worksheet"/>.</summary>
        dynamic ActiveSheet { get; }

        Sheets Sheets { get; }

        void SaveAs(string Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local);

        void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null);
    }

    /// <summary>An open workbook, held in memory by ClosedXML until it is closed.</summary>
    public class Workbook : _Workbook
    {
        private XLWorkbook book;

        internal Workbook(XLWorkbook book)
        {
            this.book = book;
        }

        public dynamic ActiveSheet
        {
            get { return new Worksheet(book.Worksheets.FirstOrDefault(sheet => sheet.TabActive) ?? book.Worksheet(1)); }
        }

        public Sheets Sheets
        {
            get { return new Sheets(book); }
        }

        /// <summary>Writes the workbook as .xlsx to Filename, replacing a file already there. Only
        /// the file name and the .xlsx format are used; the other arguments are ignored.</summary>
        public void SaveAs(string Filename, object FileFormat, object Password, object WriteResPassword,
            object ReadOnlyRecommended, object CreateBackup, XlSaveAsAccessMode AccessMode,
            object ConflictResolution, object AddToMru, object TextCodepage, object TextVisualLayout, object Local)
        {
            if (!Workbooks.IsMissing(FileFormat) && !XlFileFormat.xlOpenXMLWorkbook.Equals(FileFormat))
                throw new NotSupportedException("Only XlFileFormat.xlOpenXMLWorkbook (.xlsx) can be saved.");
            book.SaveAs(Filename);
        }

        /// <summary>Closes the workbook without saving it; closing twice does nothing.</summary>
        public void Close(object SaveChanges = null, object Filename = null, object RouteWorkbook = null)
        {
            if (SaveChanges is bool save && save)
                throw new NotSupportedException("Close(SaveChanges: true) is not supported; call SaveAs first.");
            book?.Dispose();
            book = null;
        }
    }

    /// <summary>The worksheets of a workbook.</summary>
    public class Sheets
    {
        private readonly XLWorkbook book;

        internal Sheets(XLWorkbook book)
        {
            this.book = book;
        }

        /// <summary>The sheet at a position counted from 1, or the sheet of that name: a <see cref="Worksheet"/>.</summary>
        public dynamic this[object Index]
        {
            get
            {
                IXLWorksheet sheet = Index is string name ? book.Worksheet(name) : book.Worksheet(Convert.ToInt32(Index));
                return new Worksheet(sheet);
            }
        }
    }
}
