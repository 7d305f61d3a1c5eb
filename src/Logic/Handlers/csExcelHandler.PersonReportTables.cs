/*
 * Private helpers that write a per-person work report into an Excel worksheet through Office
 * interop. setColumnNamesForPersonReport fills the fixed header on row 3, and
 * appendWorkTableForPersonReport adds one person's block below it. Each block is a bold gray
 * header row carrying the person's selected-date total, followed by one light-blue row per work
 * item. Both block writers advance the caller's currentRow by reference, so successive blocks
 * stack without overlap.
 */
using Newtonsoft.Json;
using BraraVel.Logic;
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO.Compression;
using System.Linq;
using Microsoft.Office.Interop.Excel;

namespace BraraVel.Logic.Handlers
{
    internal partial class csExcelHandler
    {
        #region Private Methods

        private static DateTime? TryParseDateTime(object value)
        {
            if (value == null)
                return null;

            // A double is read as an Excel serial day count, and any fractional part becomes the
            // time of day; a value of 2 maps to the epoch itself.
            if (value is double)
            {
                var excelDouble = (double)value;
                var epoch = new DateTime(1900, 1, 1);
                return epoch.AddDays(excelDouble - 2);
            }

            // Anything else is parsed from its text with the current culture's rules, and
            // unparseable text yields null.
            if (DateTime.TryParse(value.ToString(), out DateTime result))
                return result;

            return null;
        }

        /// <summary>
        /// Writes the header row and then the item rows, so currentRow is left on this block's last
        /// row and the next call starts right below it.
        /// </summary>
        private static void appendWorkTableForPersonReport(ref Worksheet excelSheet, ref int currentRow, List<csWorkReportItem> list, string person)
        {
            setPersonHeader(ref excelSheet, ref currentRow, list, person);
            // Items are ordered by project and then by work name, so rows of the same project sit
            // together.
            foreach (var reportItem in list.OrderBy(r => r.ProjectName).ThenBy(r => r.WorkName))
            {
                currentRow++;
                // Columns 2 to 14 take the 13 values, which leaves the Person column blank on item
                // rows.
                var rowRange = excelSheet.Range[excelSheet.Cells[currentRow, 2], excelSheet.Cells[currentRow, 14]];
                rowRange.Value2 = new string[1, 13]
                {
                    {
                        reportItem.ProjectName,
                        reportItem.FolderName,
                        reportItem.DrawingNo,
                        reportItem.WorkName,
                        FormatDecimal(reportItem.Estimated),
                        FormatDecimal(reportItem.ActualSelectedDate),
                        reportItem.ActualSelectedDatePercentage.ToString("F2")+"%",
                        FormatDecimal(reportItem.ActualCumulative),
                        reportItem.ActualCumulativePercentage.ToString("F2")+"%",
                        FormatDecimal(reportItem.Variance),
                        reportItem.VariancePercentage.ToString("F2")+"%",
                        FormatDecimal(reportItem.ActualCumulativeOfPerson),
                        reportItem.ActualCumulativePercentageOfPerson.ToString("F2")+"%"
                    }
                };
                // Widths are refitted after each row so every column fits the longest value
                // written so far.
                rowRange.EntireColumn.AutoFit();
                rowRange.Interior.Color = ColorTranslator.ToOle(Color.LightBlue);
            }

        }

        private static void setPersonHeader(ref Worksheet excelSheet, ref int currentRow, List<csWorkReportItem> list, string person)
        {
            // The row is incremented before writing, so the header lands on the first free row.
            currentRow++;
            var rowRange = excelSheet.Range[excelSheet.Cells[currentRow, 1], excelSheet.Cells[currentRow, 10]];
            // The total row sums hours on the selected date.
            var actualSelectedDateTotal = list.Select(r => r.ActualSelectedDate).Sum();
            rowRange.Value2 = new string[1, 12]
            {
                {
                    person,
                    "",
                    "",
                    "",
                    "",
                    "",
                    FormatDecimal(actualSelectedDateTotal),
                    "",
                    "",
                    "",
                    "",
                    ""
                }
            };
            rowRange.EntireRow.Font.Bold = true;
            rowRange.Interior.Color = ColorTranslator.ToOle(Color.LightGray);
        }

        private static void setColumnNamesForPersonReport(ref Worksheet excelSheet, csPersonReportData data)
        {
            // Row 3 is fixed, so rows 1 and 2 stay free and the person blocks must start below
            // this row.
            var headerRow = excelSheet.Range[excelSheet.Cells[3, 1], excelSheet.Cells[3, 14]];
            headerRow.Value2 = new string[1, 14]
            {
                {
                    "Person",
                    "Project",
                    "Folder",
					"Drawing Number",
                    "Work",
                    "Estimated",
                    "Actual in Selected Date",
                    "Actual in Selected Date Percentage",
                    "Actual Cumulative",
                    "Actual Cumulative Percentage",
                    "Variance Cumulative",
                    "Percentage of Variance Cumulative",
                    "Actual Cumulative Of Person",
                    "Actual Cumulative Percentage Of Person"
                }
            };
            headerRow.EntireRow.Font.Bold = true;
        }
        #endregion
    }
}
