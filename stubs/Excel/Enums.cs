// Stand-in for Microsoft.Office.Interop.Excel (Excel is a host program not available here): reads
// and writes .xlsx files through ClosedXML. Only the values the code uses, with Excel's numbers.
namespace Microsoft.Office.Interop.Excel
{
    public enum XlFileFormat
    {
        xlOpenXMLWorkbook = 51
    }

    public enum XlSaveAsAccessMode
    {
        xlNoChange = 1
    }

    public enum XlLineStyle
    {
        xlContinuous = 1
    }

    public enum XlSearchOrder
    {
        xlByRows = 1
    }

    public enum XlSearchDirection
    {
        xlPrevious = 2
    }
}
