/*
 * Reads meeting rows from the first sheet of an Excel workbook through Office interop. Each row
 * becomes a meeting note, and each row typed "Action" also becomes a pending assignment.
 * GetAssignmentsFromFile opens the workbook, finds the last row holding a value, and reads columns
 * B to E from row 2 onward. The finally block passes the range, sheet, workbook and application to
 * releaseCOM, even when reading throws.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Data.Entity;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;

namespace BraraVel.Logic.Handlers
{
    partial class csExcelHandler
    {
        /// <summary>
        /// Returns 0 for null and for text int.TryParse rejects: "12" gives 12, but "abc" or ""
        /// gives 0, so a real zero can't be told apart from a failed parse.
        /// </summary>
        private static int TryParseInt(object value)
        {
            if (value == null) return 0;
            int result;
            return int.TryParse(value.ToString(), out result) ? result : 0;
        }

        /// <summary>
        /// Keeps at most maxLength characters, so a 150-character string comes back as its first
        /// 100. Null stays null because value?.Length is null and the comparison is false.
        /// </summary>
        private static string Trunc(string value, int maxLength = 100)
        {
            return value?.Length > maxLength ? value.Substring(0, maxLength) : value;
        }

        internal static (
            List<Logic.Objects.csAssignment> assignments,
            List<MeetingNote> notes
        ) GetAssignmentsFromFile(string filePath, int projectId, int meetingId)
        {
            // wb, ws and range start as null so the finally block can still hand every variable to
            // releaseCOM when Open throws.
            Excel.Application xlApp = new Excel.Application();
            Excel.Workbook wb = null;
            Excel._Worksheet ws = null;
            Excel.Range range = null;
            try
            {
                wb = xlApp.Workbooks.Open(filePath);
                ws = wb.Sheets[1];
                // Every cell of the sheet, so rows and columns count from A1, as Find's row does.
                range = ws.Cells;

                // Searching backwards by rows from the start for any value ("*") finds the last row
                // that actually holds a value. UsedRange can also count rows that are formatted but
                // empty. On a sheet with no values Find gives null, so no row is read.
                int lastUsedRow =
                    ws.Cells.Find(
                        "*",
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value,
                        Excel.XlSearchOrder.xlByRows,
                        Excel.XlSearchDirection.xlPrevious,
                        false,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value
                    )?.Row ?? 0;

                List<Logic.Objects.csAssignment> assignments = new List<Logic.Objects.csAssignment>();
                List<MeetingNote> notes = new List<MeetingNote>();

                // Row 1 is skipped as a header. Column B holds the text, C the type, D the
                // responsible person and E the date.
                for (int i = 2; i <= lastUsedRow; i++)
                {
                    var type = range.Cells[i, 3]?.Value2?.ToString();

                    // Only an exact, case-sensitive "Action" makes an assignment. It starts as
                    // "Pending", with the assigner taken from the user id in settings.
                    if (type == "Action")
                    {
                        assignments.Add(new Logic.Objects.csAssignment
                        {
                            ProjectID = projectId,
                            WorkName = range.Cells[i, 2]?.Value2?.ToString() ?? "",
                            Status = "Pending",
                            AssignedByID = Properties.Settings.Default.userId,
                            AssignedToName = range.Cells[i, 4]?.Value2?.ToString() ?? "",
                            Deadline = TryParseDateTime(range.Cells[i, 5]?.Value2)
                        });
                    }

                    // Every row up to the last used one becomes a note. Empty rows in between give
                    // notes whose text fields are empty strings.
                    notes.Add(new MeetingNote
                    {
                        MeetingID = meetingId,
                        Text = range.Cells[i, 2]?.Value2?.ToString() ?? "",
                        Type = range.Cells[i, 3]?.Value2?.ToString() ?? "",
                        Responsible = range.Cells[i, 4]?.Value2?.ToString() ?? "",
                        DueDate = TryParseDateTime(range.Cells[i, 5]?.Value2)
                    });
                }

                return (assignments, notes);
            }
            finally
            {
                releaseCOM(range, ws, wb, xlApp);
            }
        }
    }
}
