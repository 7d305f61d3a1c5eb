/*
 * Turns work-time entries into per-work tables and writes them to an Excel workbook through Office
 * Interop. ExtractEmployeeWorks groups the selected period's entries by work and then by employee.
 * It returns a dictionary mapping a heading to report rows, the same shape that CreatePersonReport
 * reads from data.Pairs. CreatePersonReport starts a hidden Excel instance and writes a title row,
 * column headings, one table per dictionary entry and a grand-total row, then saves the workbook
 * to the desktop. The current row number is passed by reference between the writers so each one
 * can advance it for the next.
 */
using Microsoft.Office.Interop.Excel;
using BraraVel.Logic.Objects;
using System;
using System.IO;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Drawing;

namespace BraraVel.Logic.Handlers
{
    partial class csExcelHandler
    {
        /// <summary>
        /// Writes the ten column headings into row 3, columns 1 to 10, with a single assignment of
        /// a 1-by-10 array, then bolds the whole of row 3.
        /// </summary>
        private static void setColumnNames(ref Worksheet excelSheet, csProjectReportData data)
        {

            Range headerRow = excelSheet.get_Range(excelSheet.Cells[3, 1], excelSheet.Cells[3, 10]);
            headerRow.Value2 = new string[,] {{ "Folder", "Work", "Employee", "Estimated", "Actual in Selected Date", "Actual in Selected Date Percentage", "Actual Cumulative",
                    "Actual Cumulative Percentage", "Variance Cumulative", "Percentage of Variance Cumulative"} };
            headerRow.EntireRow.Font.Bold = true;
        }

        /// <summary>
        /// Builds one list of report rows for each distinct work in workAffordsSelectedDate, keyed
        /// by work name. Every WorkID there must have a matching Work in workRecords; otherwise
        /// currentWork is null and the first member access throws. For each employee it adds a main
        /// row, plus a second row flagged IsRevision only when that employee has revision entries
        /// on the selected dates. Selected-date figures come from workAffordsSelectedDate, and
        /// cumulative figures come from allWorkAffords.
        /// </summary>
        internal static Dictionary<string, List<csWorkReportItem>> ExtractEmployeeWorks(List<csWorkAfford> workAffordsSelectedDate, List<Work> workRecords, List<WorkAfford> allWorkAffords)
        {
            List<int> distinctWorkIDs = workAffordsSelectedDate.Select(r => r.WorkID).Distinct().ToList();
            Dictionary<string, List<csWorkReportItem>> results = new Dictionary<string, List<csWorkReportItem>>();
            foreach (int workID in distinctWorkIDs)
            {
                Work currentWork = workRecords.Where(r => r.ID == workID).FirstOrDefault();
                // Under the "Hours" metric the estimate is multiplied by WorkHoursPerDay, so 2.5
                // with 8 hours per day gives 20; any other metric value keeps it unchanged at 2.5.
                double estimated = Properties.Settings.Default.projectReportMetric == "Hours" ? currentWork.EstimatedDuration * csAppConfig.WorkHoursPerDay : currentWork.EstimatedDuration;

                List<csWorkAfford> affordsForSelectedWork = workAffordsSelectedDate.Where(r => r.WorkID == workID).ToList();
                List<WorkAfford> allAffordsForSelectedWork = allWorkAffords.Where(r => r.WorkID == workID).ToList();
                // Employees keep the order of their first entry in the selected period, and that
                // order becomes the row order within the table.
                List<int> workDistinctPersonIds = affordsForSelectedWork.Select(r => r.PersonID).Distinct().ToList();
                List<csWorkReportItem> reportItems = new List<csWorkReportItem>();
                foreach (int employeeID in workDistinctPersonIds)
                {
                    List<csWorkAfford> mainAffordsList = affordsForSelectedWork.Where(r => r.PersonID == employeeID && !r.isRevision).ToList();
                    List<csWorkAfford> revisionAffordsList = affordsForSelectedWork.Where(r => r.PersonID == employeeID && r.isRevision).ToList();
                    List<WorkAfford> allAffordsWithCurrentEmployeeSelectedWork = allAffordsForSelectedWork.Where(r => r.PersonID == employeeID).ToList();
                    // Name and folder come from the employee's first selected-date entry for this
                    // work, whether that entry is a main or a revision entry.
                    csWorkAfford employeeAfford = affordsForSelectedWork.FirstOrDefault(r => r.PersonID == employeeID);
                    // Hours are summed; outside the "Hours" metric the sum is divided by
                    // WorkHoursPerDay and rounded to two places, so 10 hours at 8 per day gives
                    // 1.25 and 1 hour at 3 per day gives 0.33. If the employee has only revision
                    // entries in the period, this list is empty and the main row shows 0.
                    Double actualSelectedDate = Properties.Settings.Default.projectReportMetric == "Hours" ? mainAffordsList.Select(r => r.Hours).Sum() :
                        Math.Round(mainAffordsList.Select(r => r.Hours).Sum() / csAppConfig.WorkHoursPerDay, 2, MidpointRounding.AwayFromZero);
                    // The main row's cumulative sums every entry of this employee on this work
                    // across all dates, both main and revision, and rounds only the total.
                    Double actualCumulative = Properties.Settings.Default.projectReportMetric == "Hours" ? allAffordsWithCurrentEmployeeSelectedWork.Select(r => r.Hours).Sum() :
                        Math.Round(allAffordsWithCurrentEmployeeSelectedWork.Select(r => r.Hours).Sum() / csAppConfig.WorkHoursPerDay, 2, MidpointRounding.AwayFromZero);
                    // Percentages are double divisions by estimated, so 1.25 of 2.5 gives 50. An
                    // estimate of 0 yields Infinity, or NaN when the actual is also 0, rather than
                    // throwing. Both variance fields are written as 0 here.
                    reportItems.Add(new csWorkReportItem()
                    {
                        Employee = employeeAfford.PersonName,
                        FolderName = employeeAfford.FolderName,
                        WorkName = currentWork.Name,
                        Estimated = estimated,
                        ActualSelectedDate = actualSelectedDate,
                        ActualSelectedDatePercentage = (100 * actualSelectedDate) / estimated,
                        ActualCumulative = actualCumulative,
                        ActualCumulativePercentage = (100 * actualCumulative) / estimated,
                        Variance = 0,
                        VariancePercentage = 0,
                        IsRevision = false
                    });
                    // Revision time is reported on its own row so it never inflates the main
                    // selected-date figure; its cumulative counts the revision entries alone.
                    if (revisionAffordsList.Count > 0)
                    {
                        // Uses the same hours-or-days conversion as the main row, restricted to
                        // this employee's revision entries in the selected period.
                        Double actualSelectedDateRevision = Properties.Settings.Default.projectReportMetric == "Hours" ? revisionAffordsList.Select(r => r.Hours).Sum() :
                        Math.Round(revisionAffordsList.Select(r => r.Hours).Sum() / csAppConfig.WorkHoursPerDay, 2, MidpointRounding.AwayFromZero);
                        Double actualCumulativeRevision = Properties.Settings.Default.projectReportMetric == "Hours" ? allAffordsWithCurrentEmployeeSelectedWork.Where(r => r.isRevision == true).Select(r => r.Hours).Sum() :
                        Math.Round(allAffordsWithCurrentEmployeeSelectedWork.Where(r => r.isRevision == true).Select(r => r.Hours).Sum() / csAppConfig.WorkHoursPerDay, 2, MidpointRounding.AwayFromZero);
                        reportItems.Add(new csWorkReportItem()
                        {
                            Employee = employeeAfford.PersonName,
                            FolderName = employeeAfford.FolderName,
                            WorkName = currentWork.Name,
                            Estimated = estimated,
                            ActualSelectedDate = actualSelectedDateRevision,
                            ActualSelectedDatePercentage = (100 * actualSelectedDateRevision) / estimated,
                            ActualCumulative = actualCumulativeRevision,
                            ActualCumulativePercentage = (100 * actualCumulativeRevision) / estimated,
                            Variance = 0,
                            VariancePercentage = 0,
                            IsRevision = true
                        });
                    }
                }
                // The key is the table's heading; a work whose name an earlier work of the period
                // already took gets its ID after the name, so each work keeps its own table.
                results.Add(results.ContainsKey(currentWork.Name) ? $"{currentWork.Name} ({currentWork.ID})" : currentWork.Name, reportItems);
            }
            // An empty workAffordsSelectedDate gives an empty dictionary.
            return results;
        }

        /// <summary>
        /// Writes data into a new workbook and returns the full path of the saved .xlsx on the
        /// current user's desktop. The title and the file name always state the Hours metric.
        /// </summary>
        internal static string CreatePersonReport(csPersonReportData data)
        {
            // Excel must be installed on the machine.
            Microsoft.Office.Interop.Excel.Application excelApp = new Microsoft.Office.Interop.Excel.Application();
            excelApp.Visible = false;
            // With alerts off Excel shows no prompts, so SaveAs replaces an existing file for the
            // same date range without asking.
            excelApp.DisplayAlerts = false;
            Workbook workbook = excelApp.Workbooks.Add(Type.Missing);
            try
            {
                Worksheet excelSheet = (Worksheet)workbook.ActiveSheet;
                excelSheet.Name = "WorksByUsers";

                // Row 1 holds the date range in column A and the metric in column B, both in
                // 20-point bold.
                Range headerRow = excelSheet.get_Range(excelSheet.Cells[1, 1], excelSheet.Cells[1, 2]);

                headerRow.Value2 = new string[,] { {
                    string.Format("Date : {0:dd.MM.yyyy} - {1:dd.MM.yyyy}", data.StartDate, data.EndDate), "Metric:Hours"
                } };
                headerRow.Font.Size = 20;
                headerRow.Font.Bold = true;

                setColumnNamesForPersonReport(ref excelSheet, data);

                // Tables begin at row 4, below the title and the headings. startRow is passed by
                // reference so each append can move it past what it wrote.
                int startRow = 4;
                foreach (string key in data.Pairs.Keys)
                {
                    appendWorkTableForPersonReport(ref excelSheet, ref startRow, data.Pairs[key], key);
                }
                // The grand total is placed relative to startRow as the last append left it.
                setGrandTotalForPersonReport(ref excelSheet, startRow, data.Pairs);

                string filePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Desktop), 
                    string.Format("PersonBasedReport_{0:dd.MM.yyyy}_{1:dd.MM.yyyy}_Metric-{2}.xlsx", data.StartDate, data.EndDate, "Hours"));
                // xlOpenXMLWorkbook saves in .xlsx format, matching the extension in filePath.
                workbook.SaveAs(filePath, XlFileFormat.xlOpenXMLWorkbook, Type.Missing, Type.Missing, Type.Missing, Type.Missing, XlSaveAsAccessMode.xlNoChange, Type.Missing,
                    Type.Missing, Type.Missing, Type.Missing, Type.Missing);
                return filePath;
            }
            finally
            {
                // Runs on both success and failure, so the workbook is closed and the hidden Excel
                // instance is told to quit even when writing or saving throws.
                workbook.Close();
                excelApp.Quit();
            }
        }

        /// <summary>
        /// Writes a Grand Total row one row below currentRow across columns 1 to 11; only column 7
        /// receives a number.
        /// </summary>
        private static void setGrandTotalForPersonReport(ref Worksheet excelSheet, int currentRow, Dictionary<string, List<csWorkReportItem>> pairs)
        {
            currentRow++;
            Range totalRange = excelSheet.get_Range(excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, 11]);
            // Sums ActualSelectedDate over every row of every work, including revision rows;
            // tables with rows 3.5 and 1.5 and a row of 2 give 7.
            var actualTimeTotal = pairs.Select(r => r.Value.Select(w => w.ActualSelectedDate).Sum()).Sum();

            totalRange.Value2 = new string[,] {{ "Grand Total", "", "", "", "", "", 
                FormatDecimal(actualTimeTotal), "", "", "", "" } };

            totalRange.EntireRow.Font.Bold = true;
            // ColorTranslator.ToOle converts the colour to the BGR integer that Excel's
            // Interior.Color expects.
            totalRange.Interior.Color = ColorTranslator.ToOle(Color.Teal);
            Borders border = totalRange.Borders;
            border.LineStyle = XlLineStyle.xlContinuous;
            border.Weight = 2d;
            // AutoFit sizes columns 1 to 11 over the whole sheet, so it runs once, after every
            // table has been written.
            totalRange.EntireColumn.AutoFit();
        }
    }
}
