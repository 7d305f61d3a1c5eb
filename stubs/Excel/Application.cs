// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML.
using System.Collections.Generic;
using ClosedXML.Excel;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>The Excel application. Nothing is ever shown and nothing asks, so Visible and
    /// DisplayAlerts are only kept.</summary>
    public class Application
    {
        public bool DisplayAlerts { get; set; } = true;

        public bool Visible { get; set; }

        public Workbooks Workbooks { get; } = new Workbooks();

        /// <summary>Closes every workbook still open, without saving, as Excel does with alerts off.</summary>
        public void Quit()
        {
            foreach (Workbook workbook in Workbooks.Opened)
                workbook.Close();
            Workbooks.Opened.Clear();
        }
    }

    /// <summary>The workbooks of one <see cref="Application"/>.</summary>
    public class Workbooks
    {
        internal List<Workbook> Opened { get; } = new List<Workbook>();

        /// <summary>A new workbook with one empty sheet, "Sheet1". Templates are not supported.</summary>
        public Workbook Add(object Template = null)
        {
            if (!IsMissing(Template))
                throw new System.NotSupportedException("Workbooks.Add with a template is not supported.");
            var book = new XLWorkbook();
            book.AddWorksheet("Sheet1");
            return Track(new Workbook(book));
        }

        /// <summary>Opens the .xlsx file at Filename. The other arguments are accepted and ignored.</summary>
        public Workbook Open(string Filename, object UpdateLinks = null, object ReadOnly = null, object Format = null,
            object Password = null, object WriteResPassword = null, object IgnoreReadOnlyRecommended = null,
            object Origin = null, object Delimiter = null, object Editable = null, object Notify = null,
            object Converter = null, object AddToMru = null, object Local = null, object CorruptLoad = null)
        {
            return Track(new Workbook(new XLWorkbook(Filename)));
        }

        private Workbook Track(Workbook workbook)
        {
            Opened.Add(workbook);
            return workbook;
        }

        internal static bool IsMissing(object value)
        {
            return value == null || value == System.Type.Missing;
        }
    }
}
