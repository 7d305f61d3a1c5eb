using System;
using System.Runtime.InteropServices;
using Microsoft.Office.Interop.Excel;

namespace BraraVel.Logic.Handlers
{

    partial class csExcelHandler
    {
        /// <summary>
        /// Reads true/false, yes/no, 1/0 and x in any case; anything else, null included, is false.
        /// </summary>
        private static bool TryParseBool(object value)
        {
            if (value is bool b) return b;
            string text = value?.ToString().Trim().ToLowerInvariant();
            return text == "true" || text == "yes" || text == "1" || text == "x";
        }

        /// <summary>
        /// Closes the workbook without saving and quits Excel, then releases each argument that is
        /// a COM object, so that no Excel process stays open after an import.
        /// </summary>
        private static void releaseCOM(Range range, _Worksheet sheet, Workbook workbook, Application app)
        {
            workbook?.Close(false);
            app?.Quit();
            foreach (object comObject in new object[] { range, sheet, workbook, app })
            {
                if (comObject != null && Marshal.IsComObject(comObject))
                    Marshal.ReleaseComObject(comObject);
            }
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }
    }
}
