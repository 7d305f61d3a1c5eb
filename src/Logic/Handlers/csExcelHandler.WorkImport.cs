/*
 * Reads work items from the first sheet of an Excel workbook through Excel interop and returns
 * them as a list of csWork. The company ID chooses one of two fixed column layouts, and each row
 * from row 2 down to the last row holding a value becomes one item. A row whose estimate cell is
 * empty stops the whole import with a message and a null result. Only the first layout reads a
 * resource name, which it matches against the stored resources and creates in the repository when
 * no match exists. The finally block releases the Excel objects on every exit.
 */
using Microsoft.Office.Interop.Excel;
using BraraVel.DataAccessLayer;
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace BraraVel.Logic.Handlers
{
    partial class csExcelHandler
    {

        /// <summary>
        /// Returns null when any row lacks an estimate and an empty list when no data rows exist.
        /// Exceptions from opening the file or from parsing numbers and dates are not caught here
        /// and reach the caller once the finally block has run.
        /// </summary>
        internal static List<csWork> GetWorksFromFile(string filePath)
        {
            // Loaded once before Excel starts and searched by name for each row. Only the first
            // layout uses it, and it is reloaded after a resource is created.
            var resources = repoResource.getAllRecords();

            // Scratch value holding the raw Value2 of the cell currently being read.
            object cellValue;

            // These are declared before the try so the finally block can pass on whatever was
            // assigned before a failure, or null for any step not reached.
            Application xlapp = null;
            Workbook wb = null;
            _Worksheet worksheet = null;
            Range usedRange = null;
            int lastRow;

            List<csWork> works = null;
            int i;
            csWork work;
            double estimatedDays;

            try
            {
                if (csAppConfig.CompanyID == 13 || csAppConfig.CompanyID == 8)
                {
                    xlapp = new Application();
                    // Missing.Value fills every optional parameter of Workbooks.Open, so only the
                    // path is given and Excel's defaults apply to the rest.
                    wb = xlapp.Workbooks.Open(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    // Sheets is indexed from 1, so this is the first sheet, and no other sheet is
                    // read.
                    worksheet = (_Worksheet)wb.Sheets[1];
                    usedRange = worksheet.Cells;
                    // Searching backwards by rows for any value finds the last row that holds data.
                    // This ignores trailing rows that are only formatted, which UsedRange would still
                    // include. On a sheet with no values Find gives null, so no row is read.
                    lastRow = worksheet.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value)?.Row ?? 0;
                    works = new List<csWork>();


                    // The loop starts at row 2 because row 1 holds the column headers. usedRange
                    // holds every cell of the sheet, so rows and columns count from A1, as Find's
                    // row does, wherever the used cells begin.
                    for (i = 2; i <= lastRow; i++)
                    {
                        work = new csWork();

                        // Value2 is null for an empty cell, which becomes "". A numeric cell comes
                        // back as a double, so ToString uses the current culture: 42 gives "42",
                        // but 3.5 may give "3,5" on a machine that uses a comma as its decimal
                        // separator.
                        if (usedRange.Cells[i, 1] != null && ((Range)usedRange.Cells[i, 1]).Value2 != null)
                            work.FolderName = ((Range)usedRange.Cells[i, 1]).Value2.ToString();
                        else
                            work.FolderName = "";

                        if (usedRange.Cells[i, 2] != null && ((Range)usedRange.Cells[i, 2]).Value2 != null)
                            work.DisciplineName = ((Range)usedRange.Cells[i, 2]).Value2.ToString();
                        else
                            work.DisciplineName = "";

                        if (usedRange.Cells[i, 3] != null && ((Range)usedRange.Cells[i, 3]).Value2 != null)
                            work.DrawingNo = ((Range)usedRange.Cells[i, 3]).Value2.ToString();
                        else
                            work.DrawingNo = "";

                        if (usedRange.Cells[i, 4] != null && ((Range)usedRange.Cells[i, 4]).Value2 != null)
                            work.Name = ((Range)usedRange.Cells[i, 4]).Value2.ToString();
                        else
                            work.Name = "";

                        // A blank row between data rows has no estimate either, so it also ends
                        // the import with null.
                        if (usedRange.Cells[i, 5] != null && ((Range)usedRange.Cells[i, 5]).Value2 != null)
                        {
                            // A numeric cell arrives as a double and is written and read back with
                            // the invariant culture, so 2.5 stays 2.5 whatever the machine's
                            // separator. Text that does not parse as a number throws
                            // FormatException.
                            estimatedDays = double.Parse(Convert.ToString(((Range)usedRange.Cells[i, 5]).Value2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            work.EstimatedDays = csAppConfig.DisplayToDbEstimatedDuration(estimatedDays);
                        }
                        else
                        {
                            // Rows already read are discarded along with the partial list, and the
                            // Excel objects are still released by the finally block.
                            csLogHandler.msb("There is an empty 'Budget(hours)' field!", false);
                            return null;
                        }

                        if ((cellValue = ((Range)usedRange.Cells[i, 6]).Value2) != null)
                            work.StartDate = DateTime.FromOADate(Convert.ToDouble(cellValue));
                        else
                            work.StartDate = null;

                        if ((cellValue = ((Range)usedRange.Cells[i, 7]).Value2) != null)
                            work.EndDate = DateTime.FromOADate(Convert.ToDouble(cellValue));
                        else
                            work.EndDate = null;

                        // The comparison is exact and case-sensitive: only "yes" sets true, so
                        // "Yes" or " yes" gives false.
                        if (usedRange.Cells[i, 8] != null && ((Range)usedRange.Cells[i, 8]).Value2 != null)
                            work.IsCompleted = ((Range)usedRange.Cells[i, 8]).Value2.ToString() == "yes";
                        else
                            work.IsCompleted = false;

                        // The null-conditional chain turns an empty cell into a null name, which
                        // the whitespace check below treats as no resource.
                        var resourceName = ((Range)usedRange.Cells[i, 9])?.Value2?.ToString();

                        if (string.IsNullOrWhiteSpace(resourceName))
                        {
                            work.ResourceId = null;
                        }
                        else
                        {
                            // Matching ignores case and skips stored resources with blank names.
                            // When names are duplicated, the first one in the list wins.
                            Resource resource = resources.FirstOrDefault(r => !string.IsNullOrWhiteSpace(r.Name) && r.Name.Equals(resourceName, StringComparison.OrdinalIgnoreCase));

                            if (resource == null)
                            {
                                // The new resource is created and the list reloaded, so this row and
                                // later rows with the same name get it.
                                repoResource.ResourceCreate(resourceName);
                                resources = repoResource.getAllRecords();
                                // This lookup is exact and case-sensitive. If no reloaded record
                                // carries exactly this name, resource stays null and ResourceId
                                // below becomes null.
                                resource = resources.FirstOrDefault(r => r.Name == resourceName);
                            }

                            work.ResourceId = resource?.ID;
                        }

                        cellValue = ((Range)usedRange.Cells[i, 10])?.Value2;
                        if (cellValue != null)
                        {
                            // Trimming and lowercasing let " Yes " count as true. Any text other
                            // than yes or no leaves IsStarted null, the same as an empty cell.
                            string started = cellValue.ToString().Trim().ToLower();
                            if (started == "yes")
                                work.IsStarted = true;
                            else if (started == "no")
                                work.IsStarted = false;
                            else
                                work.IsStarted = null;
                        }
                        else
                            work.IsStarted = null;

                        cellValue = ((Range)usedRange.Cells[i, 11])?.Value2;
                        if (cellValue != null)
                            work.ActivationId = cellValue.ToString().Trim();
                        else
                            work.ActivationId = "";


                        works.Add(work);
                    }
                    // The list is empty when the sheet holds only the header row or no values at
                    // all.
                    return works;
                }
                else
                {
                    xlapp = new Application();
                    wb = xlapp.Workbooks.Open(filePath, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value, Missing.Value);
                    worksheet = (_Worksheet)wb.Sheets[1];
                    usedRange = worksheet.Cells;
                    // The last row is found the same way as in the first layout, and it is 0 for a
                    // sheet with no values.
                    lastRow = worksheet.Cells.Find("*", Missing.Value, Missing.Value, Missing.Value, XlSearchOrder.xlByRows, XlSearchDirection.xlPrevious, false, Missing.Value, Missing.Value)?.Row ?? 0;
                    works = new List<csWork>();


                    // Row 1 is again taken as the header row.
                    for (i = 2; i <= lastRow; i++)
                    {
                        work = new csWork();

                        if (usedRange.Cells[i, 1] != null && ((Range)usedRange.Cells[i, 1]).Value2 != null)
                            work.JDOC = ((Range)usedRange.Cells[i, 1]).Value2.ToString();
                        else
                            work.JDOC = "";

                        if (usedRange.Cells[i, 2] != null && ((Range)usedRange.Cells[i, 2]).Value2 != null)
                            work.WBS = ((Range)usedRange.Cells[i, 2]).Value2.ToString();
                        else
                            work.WBS = "";


                        if (usedRange.Cells[i, 3] != null && ((Range)usedRange.Cells[i, 3]).Value2 != null)
                            work.Sheet = ((Range)usedRange.Cells[i, 3]).Value2.ToString();
                        else
                            work.Sheet = "";

                        if (usedRange.Cells[i, 4] != null && ((Range)usedRange.Cells[i, 4]).Value2 != null)
                            work.FolderName = ((Range)usedRange.Cells[i, 4]).Value2.ToString();
                        else
                            work.FolderName = "";

                        if (usedRange.Cells[i, 5] != null && ((Range)usedRange.Cells[i, 5]).Value2 != null)
                            work.DisciplineName = ((Range)usedRange.Cells[i, 5]).Value2.ToString();
                        else
                            work.DisciplineName = "";

                        if (usedRange.Cells[i, 6] != null && ((Range)usedRange.Cells[i, 6]).Value2 != null)
                            work.Title = ((Range)usedRange.Cells[i, 6]).Value2.ToString();
                        else
                            work.Title = "";

                        if (usedRange.Cells[i, 7] != null && ((Range)usedRange.Cells[i, 7]).Value2 != null)
                            work.Subtitle = ((Range)usedRange.Cells[i, 7]).Value2.ToString();
                        else
                            work.Subtitle = "";

                        if (usedRange.Cells[i, 8] != null && ((Range)usedRange.Cells[i, 8]).Value2 != null)
                            work.Name = ((Range)usedRange.Cells[i, 8]).Value2.ToString();
                        else
                            work.Name = "";

                        if (usedRange.Cells[i, 9] != null && ((Range)usedRange.Cells[i, 9]).Value2 != null)
                            work.DrawingNo = ((Range)usedRange.Cells[i, 9]).Value2.ToString();
                        else
                            work.DrawingNo = "";

                        if (usedRange.Cells[i, 10] != null && ((Range)usedRange.Cells[i, 10]).Value2 != null)
                        {
                            // The estimate comes from column J here and is converted the same way
                            // as in the first layout.
                            estimatedDays = double.Parse(Convert.ToString(((Range)usedRange.Cells[i, 10]).Value2, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                            work.EstimatedDays = csAppConfig.DisplayToDbEstimatedDuration(estimatedDays);
                        }
                        else
                        {
                            // The same early exit applies, with this layout's wording for the
                            // message.
                            csLogHandler.msb("There is an empty 'Estimated Days' field in the rows!", false);
                            return null;
                        }

                        // The start and end dates in columns K and L are OLE serial numbers,
                        // converted as in the first layout.
                        if ((cellValue = ((Range)usedRange.Cells[i, 11]).Value2) != null)
                            work.StartDate = DateTime.FromOADate(Convert.ToDouble(cellValue));
                        else
                            work.StartDate = null;

                        if ((cellValue = ((Range)usedRange.Cells[i, 12]).Value2) != null)
                            work.EndDate = DateTime.FromOADate(Convert.ToDouble(cellValue));
                        else
                            work.EndDate = null;

                        // Again only an exact, case-sensitive "yes" marks the work as completed.
                        if (usedRange.Cells[i, 13] != null && ((Range)usedRange.Cells[i, 13]).Value2 != null)
                            work.IsCompleted = ((Range)usedRange.Cells[i, 13]).Value2.ToString() == "yes";
                        else
                            work.IsCompleted = false;

                        works.Add(work);
                    }
                    return works;

                }
            }
            finally
            {
                // The Excel objects are released on every exit, the early returns and exceptions
                // included, so no Excel process stays open after the import.
                releaseCOM(usedRange, worksheet, wb, xlapp);
            }
        }

    }
}
