/*
 * Builds an Excel project report through Office interop and saves it as an .xlsx file on the
 * user's desktop. CreateProjectReport writes a title row and column names, then walks each work
 * entry and writes a regular block and, if any exist, a revision block. Each block is a bold
 * header row with the work totals followed by one shaded row per employee. A single row counter is
 * passed by ref through every helper, and each helper advances it before writing. Two total rows
 * close the sheet: the revision total first, then the grand total.
 */
using Microsoft.Office.Interop.Excel;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using System;
using System.Globalization;
using System.Linq;

namespace BraraVel.Logic.Handlers
{
    internal partial class csExcelHandler
    {
        /// <summary>
        /// Rounds to two decimals with the current culture's separator, so 3.456 becomes "3.46", or
        /// "3,46" where a comma is the separator.
        /// </summary>
        private static string FormatDecimal(double value)
        {
            return value.ToString("0.00", CultureInfo.CurrentCulture);
        }

        /// <summary>
        /// Returns true only after the save succeeds; any interop exception propagates to the
        /// caller, and the finally block still closes the workbook and quits Excel.
        /// </summary>
        internal static bool CreateProjectReport(csProjectReportData data, string firstWorkAfford)
        {
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            // With alerts off, SaveAs overwrites an existing file of the same name instead of
            // prompting.
            excelApp.DisplayAlerts = false;
            Microsoft.Office.Interop.Excel._Workbook workbook = excelApp.Workbooks.Add();
            try
            {
                Microsoft.Office.Interop.Excel.Worksheet excelSheet = (Microsoft.Office.Interop.Excel.Worksheet)workbook.ActiveSheet;
                excelSheet.Name = "WorksByEmployees";
                // A1:D1 receives a one-row, four-column array, so the array's shape must match the
                // range.
                Microsoft.Office.Interop.Excel.Range range = excelSheet.Range[excelSheet.Cells[1, 1], excelSheet.Cells[1, 4]];
                range.Value2 = new[,]
                {
                     {
                         data.projectName,
                         "Date : " + data.startDate.ToString("dd.MM.yyyy") + " - " + data.endDate.ToString("dd.MM.yyyy"),
                         "Metric:" + Settings.Default.projectReportMetric,
                         "First Work Afford Entry Date: " + firstWorkAfford
                    }
                };
                range.Font.Size = 20;
                range.Font.Bold = true;
                setColumnNames(ref excelSheet, data);
                // Each helper increments the counter before writing, so the first work header
                // lands on row 5.
                int currentRow = 4;
                // Iterate over each report item and add its data to the Excel sheet
                foreach (string key in data.WorkEmployeePairs.Keys)
                {
                    // Items are split by IsRevision so each work gets a regular table and a
                    // separate revision table; the regular table is written even when it has no
                    // items.
                    var employeesRevisionWorks = data.WorkEmployeePairs[key].Where(r => r.IsRevision).ToList();
                    var employeesWorks = data.WorkEmployeePairs[key].Where(r => !r.IsRevision).ToList();
                    appendWorkTable(ref excelSheet, ref currentRow, employeesWorks, key);
                    appendWorkTable(ref excelSheet, ref currentRow, employeesRevisionWorks, key, true);
                }
                // The revision total is written before the grand total, so the two total rows sit
                // directly below the last work block in that order.
                setTotal(ref excelSheet, ref currentRow, data.WorkEmployeePairs, true);
                setTotal(ref excelSheet, ref currentRow, data.WorkEmployeePairs);
                // Save the workbook and close the Excel application
                workbook.SaveAs(Environment.GetFolderPath(Environment.SpecialFolder.Desktop) + "\\" + data.projectName + "_" + data.startDate.ToString("dd.MM.yyyy") + "_" + data.endDate.ToString("dd.MM.yyyy") + "_Metric-" + Settings.Default.projectReportMetric + ".xlsx", Microsoft.Office.Interop.Excel.XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, false, false, XlSaveAsAccessMode.xlNoChange, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return true;
            }
            finally
            {
                workbook.Close(Type.Missing, Type.Missing, Type.Missing);
                excelApp.Quit();
            }
        }

        /// <summary>
        /// Writes one ten-column total row across A:J after advancing the shared row counter.
        /// </summary>
        private static void setTotal(ref Microsoft.Office.Interop.Excel.Worksheet excelSheet,ref int currentRow, System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<csWorkReportItem>> employeesWorks, bool revisionTotal = false)
        {
            currentRow++;
            Microsoft.Office.Interop.Excel.Range totalRange = excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, 10]];
            // Estimated hours come from the first item of each work, e.g. works estimated at 10
            // and 20 give 30. The sum includes works with no revision items even for the revision
            // total, and First throws if any work's list is empty.
            double total_estimated_hours = employeesWorks.Select(r => r.Value.First().Estimated).Sum();
            // The revision total sums only revision items. The grand total sums every item's
            // selected-date hours, but the cumulative of regular items alone, since a regular
            // item's cumulative already includes the revision hours.
            double total_actual_selected_date_hours = revisionTotal ? employeesWorks.Select(r=>r.Value.Where(m=>m.IsRevision).Select(w=>w.ActualSelectedDate).Sum()).Sum() : employeesWorks.Select(r => r.Value.Select(w => w.ActualSelectedDate).Sum()).Sum();
            double total_actual_cummulative_hours = revisionTotal ? employeesWorks.Select(r => r.Value.Where(m => m.IsRevision).Select(w => w.ActualCumulative).Sum()).Sum() : employeesWorks.Select(r => r.Value.Where(m => !m.IsRevision).Select(w => w.ActualCumulative).Sum()).Sum();
            string totalText  = "Grand Total";

            if (revisionTotal)
            {
                totalText = "Revision Total";
            }
            
            // Remaining hours are estimated minus cumulative, so they go negative once actual work
            // exceeds the estimate.
            totalRange.Value2 = new[,]
            {
                 {totalText,
                     "",
                     "",
                    FormatDecimal(total_estimated_hours),
                    FormatDecimal( total_actual_selected_date_hours),
                    getPercStr(total_actual_selected_date_hours,total_estimated_hours),
                     FormatDecimal(total_actual_cummulative_hours),
                     getPercStr(total_actual_cummulative_hours, total_estimated_hours),
                     FormatDecimal(total_estimated_hours - total_actual_cummulative_hours),
                     getPercStr(total_estimated_hours - total_actual_cummulative_hours , total_estimated_hours)
                }
            };
            totalRange.EntireRow.Font.Bold = true;
            Borders borders = totalRange.Borders;
            borders.LineStyle = XlLineStyle.xlContinuous;
            borders.Weight = 2d;
            // AutoFit widens every column in A:J to fit the totals text.
            totalRange.EntireColumn.AutoFit();
        }

        /// <summary>
        /// Writes one work's header and then its employee rows. An empty revision list writes
        /// nothing, while an empty regular list still writes a header filled with dashes.
        /// </summary>
        private static void appendWorkTable(ref Microsoft.Office.Interop.Excel.Worksheet excelSheet, ref int currentRow, System.Collections.Generic.List<csWorkReportItem> list , string work, bool revisionTable = false)
        {
            if (revisionTable && list.Count == 0)
                return;
            string workName = revisionTable ? work + " - Revision" : work;
            // An empty list has no item to read a folder from, so the header's folder cell stays
            // null.
            string folderName = list.Count > 0 ? list.First().FolderName : null;
            setWorkHeader(ref excelSheet, ref currentRow, list, workName, folderName, revisionTable);
            // Employee rows are sorted by employee name and fill columns C through H, leaving A
            // and B under the header's folder and work cells.
            foreach (csWorkReportItem item in list.OrderBy(r=>r.Employee))
            {
                // Populate cells with work report data
                currentRow++;
                Microsoft.Office.Interop.Excel.Range rowRange = excelSheet.Range[excelSheet.Cells[currentRow, 3], excelSheet.Cells[currentRow, 8]];
                rowRange.Value2 = new[,]
                {
                     {item.Employee,
                    "",
                     FormatDecimal(item.ActualSelectedDate),
                     item.ActualSelectedDatePercentage.ToString("F2") + "%",
                     FormatDecimal(item.ActualCumulative),
                    item.ActualCumulativePercentage.ToString("F2")+ "%"}
                };
                rowRange.EntireColumn.AutoFit();
                // Revision rows are shaded darker than regular rows so the two tables can be told
                // apart.
                if (revisionTable)
                {
                    rowRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DimGray);
                }
                else
                {
                    rowRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightGray);
                }

            }
        }

        /// <summary>
        /// Fills A:J of a new row with folder, work name, a blank, then estimated, selected-date
        /// and cumulative hours, each with its percentage, and the remaining hours with theirs.
        /// </summary>
        private static void setWorkHeader(ref Microsoft.Office.Interop.Excel.Worksheet excelSheet, ref int currentRow, System.Collections.Generic.List<csWorkReportItem> list, string work, string folderName, bool revisionTable)
        {
            currentRow++;
            Microsoft.Office.Interop.Excel.Range rowRange = excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, 10]];
            if (list.Count == 0)
            {
                rowRange.Value2 = new[,]
             {
                 {folderName,
                    work,
                    "",
                     "-",
                     "-",
                    "-",
                     "-",
                     "-",
                     "-",
                    "-"}
            };
            }
            else
            {
                // Estimated hours are taken from the first item alone, while the actual hours
                // below are summed across every employee.
                double estimated = list.First().Estimated;
                double actual_selected_date_hours = list.Select(r => r.ActualSelectedDate).Sum();
                double actual_cummulative_hours = list.Select(r => r.ActualCumulative).Sum();
                rowRange.Value2 = new[,]
                {
                 {folderName,
                    work,
                    "",
                    FormatDecimal(estimated),
                    FormatDecimal(actual_selected_date_hours),
                    getPercStr(actual_selected_date_hours,estimated),
                     FormatDecimal(actual_cummulative_hours),
                     getPercStr(actual_cummulative_hours,estimated),
                     FormatDecimal(estimated - actual_cummulative_hours),
                     getPercStr(estimated - actual_cummulative_hours , estimated)}
            };

            }
            rowRange.EntireRow.Font.Bold = true;
            if (revisionTable)
            {
                rowRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.DodgerBlue);
            }
            else
            {
                rowRange.Interior.Color = System.Drawing.ColorTranslator.ToOle(System.Drawing.Color.LightBlue);
            }
        }

        /// <summary>
        /// Returns r1 as a percentage of r2, e.g. 5 of 20 gives "25.00%". A zero r2 does not throw,
        /// since double division yields infinity or NaN, and that value is formatted as text.
        /// </summary>
        private static string getPercStr(double r1, double r2)
        {
            return ((100 * r1) / r2).ToString("F2") + "%";
        }


    }
}
