/*
 * Builds an Excel workbook of work-hour entries through Office interop, saves it to the desktop
 * and returns the saved path. A hidden Excel instance is started and a bold grey header row is
 * written. The entries are then sorted and written one row each, the columns are autofitted and
 * the workbook is saved as xlsx. The finally block closes the workbook and quits Excel whether
 * saving succeeds or throws.
 */
using Microsoft.Office.Interop.Excel;
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using App = Microsoft.Office.Interop.Excel.Application;

namespace BraraVel.Logic.Handlers
{
    internal partial class csExcelHandler
    {
        /// <summary>
        /// startDate and endDate appear only in the file name and do not filter affords, so every
        /// entry passed in is written.
        /// </summary>
        internal static string CreateTevziatReport(
            DateTime startDate,
            DateTime endDate,
            List<csWorkAfford> affords,
            Dictionary<int, string> empNoLookup = null)
        {
            var excelApp = new App();
            excelApp.Visible = false;
            // Suppressing alerts keeps interop calls such as SaveAs from waiting on a dialog in
            // the hidden instance.
            excelApp.DisplayAlerts = false;

            var workbook = excelApp.Workbooks.Add();
            try
            {
                Worksheet sheet = (Worksheet)workbook.ActiveSheet;
                sheet.Name = "Tevziat";

                string[] headers = new[]
                {
                    "Emp No",
                    "Work Type",
                    "Prj Name",
                    "Prj Seg",
                    "Task Number",
                    "Task Name",
                    "WorkDate",
                    "Work Desc",
                    "Work Place",
                    "Work Hours",
                    "Trans To Hr"
                };

                int totalColumns = headers.Length;
                // All eleven headers go in as one 1×11 array through a single Value2 assignment
                // rather than one interop call per cell.
                Range headerRange = sheet.Range[sheet.Cells[1, 1], sheet.Cells[1, totalColumns]];
                object[,] headerData = new object[1, totalColumns];
                for (int i = 0; i < totalColumns; i++)
                {
                    headerData[0, i] = headers[i];
                }
                headerRange.Value2 = headerData;
                headerRange.Font.Bold = true;
                headerRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightGray);

                // Rows are grouped by person, then project, drawing number, work name and date.
                // Null strings compare as empty, so they sort first.
                var sortedAffords = affords
                    .OrderBy(a => a.PersonID)
                    .ThenBy(a => a.ProjectName ?? string.Empty)
                    .ThenBy(a => a.DrawingNumber ?? string.Empty)
                    .ThenBy(a => a.WorkName ?? string.Empty)
                    .ThenBy(a => a.Date)
                    .ToList();

                // Row 1 holds the headers, so data starts at row 2.
                int currentRow = 2;
                foreach (var affordItem in sortedAffords)
                {
                    Range rowRange = sheet.Range[sheet.Cells[currentRow, 1], sheet.Cells[currentRow, totalColumns]];
                    object[,] rowData = new object[1, totalColumns];

                    // With lookup {42: "A-17"}, PersonID 42 is written as "A-17". With no lookup
                    // or no entry, it is written as "42".
                    string empNo = empNoLookup != null && empNoLookup.TryGetValue(affordItem.PersonID, out var mappedEmpNo)
                        ? mappedEmpNo
                        : affordItem.PersonID.ToString();

                    rowData[0, 0] = empNo;
                    rowData[0, 1] = "Proje";
                    rowData[0, 2] = affordItem.ProjectName;
                    // The project name fills both the Prj Name and Prj Seg columns.
                    rowData[0, 3] = affordItem.ProjectName;
                    rowData[0, 4] = affordItem.ActivationId ?? string.Empty;
                    rowData[0, 5] = affordItem.WorkName;
                    // The date is written as dd.MM.yyyy text, not as an Excel date value.
                    rowData[0, 6] = affordItem.Date.ToString("dd.MM.yyyy");
                    rowData[0, 7] = string.Empty;
                    rowData[0, 8] = string.Empty;
                    rowData[0, 9] = FormatDecimal(affordItem.Hours);
                    rowData[0, 10] = "H";

                    rowRange.Value2 = rowData;
                    currentRow++;
                }

                // With three entries currentRow ends at 5, so lastRow is 4. With none it stays 1,
                // so the header row is still fitted.
                int lastRow = Math.Max(currentRow - 1, 1);
                sheet.Range[sheet.Cells[1, 1], sheet.Cells[lastRow, totalColumns]].EntireColumn.AutoFit();

                // The time stamp is precise to the second, so repeated runs for the same period
                // get distinct names.
                string fileName = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    $"TevziatBilgileri_{startDate:dd.MM.yyyy}_{endDate:dd.MM.yyyy}_{DateTime.Now:yyyyMMdd_HHmmss}.xlsx");

                workbook.SaveAs(
                    fileName,
                    XlFileFormat.xlOpenXMLWorkbook,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    XlSaveAsAccessMode.xlNoChange,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing,
                    Type.Missing);
                return fileName;
            }
            finally
            {
                workbook.Close();
                excelApp.Quit();
            }
        }
    }
}
