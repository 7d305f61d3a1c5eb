/*
 * Writes and reads real .xlsx files with ClosedXML to check the Excel handler both ways. The
 * report tests build report data in memory and let csExcelHandler write a workbook to the desktop
 * under a name made of the project, period and metric. They then read it back row by row and
 * compare it with the expected text. The import tests write a small workbook into the test's
 * folder and parse it into works, equipment or meeting notes and assignments. Where saving is
 * tested, the result goes on to the repositories and the stored rows are read back with SQL.
 * Settings and csAppConfig values such as metric, company, working day and user are set by the
 * tests that depend on them before the handler runs.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Logic.Handlers;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using ClosedXML.Excel;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// Tags the class with the SQLite trait, so a run can filter these database-backed tests by it.
    /// </summary>
    [Trait(TestDatabase.Trait, "sqlite")]
    public class ExcelTests : IDisposable
    {
        /// <summary>
        /// Each test gets its own database; its folder also holds the import workbook that Book
        /// writes.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// The handler writes reports to the desktop; the tests read them from there, and Read
        /// deletes them afterwards.
        /// </summary>
        private static readonly string desktop = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
        /// <summary>
        /// Bounds of the report period; file names and headers show them as dd.MM.yyyy, and Entry
        /// counts days from first.
        /// </summary>
        private static readonly DateTime first = new DateTime(2026, 12, 1), last = new DateTime(2026, 12, 14);

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// A workbook in the test's folder whose first sheet holds the rows from A1, row 1 the header.
        /// </summary>
        private string Book(params object[][] rows)
        {
            // Every call writes the same file name, so a second Book in one test replaces the
            // first workbook.
            string file = Path.Combine(db.Folder, "import.xlsx");
            using (var book = new XLWorkbook())
            {
                var sheet = book.AddWorksheet("Sheet1");
                // ClosedXML rows and columns count from 1; null cells are skipped and stay empty,
                // which is how a test leaves a field blank.
                for (int r = 0; r < rows.Length; r++)
                    for (int c = 0; c < rows[r].Length; c++)
                        if (rows[r][c] != null)
                            sheet.Cell(r + 1, c + 1).Value = rows[r][c];
                book.SaveAs(file);
            }
            return file;
        }

        /// <summary>
        /// Each row of the written workbook's first sheet as its cells' texts joined by "|", trailing
        /// blanks dropped; the file is then deleted.
        /// </summary>
        private static string[] Read(string file)
        {
            string[] rows;
            using (var book = new XLWorkbook(file))
            {
                var sheet = book.Worksheet(1);
                // Only cells with contents count, so formatting alone does not widen the range;
                // each row is padded to that width before trailing '|' are trimmed, so a blank row
                // reads as "".
                int columns = sheet.LastColumnUsed(XLCellsUsedOptions.Contents).ColumnNumber();
                rows = Enumerable.Range(1, sheet.LastRowUsed(XLCellsUsedOptions.Contents).RowNumber())
                    .Select(r => string.Join("|", Enumerable.Range(1, columns).Select(c => sheet.Cell(r, c).GetString())).TrimEnd('|')).ToArray();
            }
            // Deleting the report after reading keeps stale files out of the next run.
            File.Delete(file);
            return rows;
        }

        private static string Rows(IEnumerable<string> rows) => string.Join(Environment.NewLine, rows);

        /// <summary>
        /// The selected period's entries of two works by Anna (with revision hours) and Ben, an older
        /// entry of Anna's among all entries, made into a project report.
        /// </summary>
        private static string[] ProjectReport(string metric)
        {
            // The metric and an 8-hour working day are set globally before the handler runs; the
            // file name read below carries the metric.
            Settings.Default.projectReportMetric = metric;
            csAppConfig.companyDayWorkHour = 8;
            // Estimates are in days: 2 and 1 days show as 16 and 8 hours at 8 hours a day.
            var works = new List<Work> { new Work { ID = 1, Name = "Hull plan", EstimatedDuration = 2 }, new Work { ID = 2, Name = "Deck plan", EstimatedDuration = 1 } };
            csWorkAfford entry(int work, int person, double hours, bool revision = false) =>
                new csWorkAfford { WorkID = work, PersonID = person, PersonName = person == 1 ? "Anna" : "Ben", FolderName = "Hull", Hours = hours, isRevision = revision };
            // In the period, the second person has 4 h and the first person 5 h plus 3 revision
            // hours on Hull plan, and the second person has 6 h on Deck plan; the full list adds
            // one older 8 h entry of the first person on Hull plan.
            var selected = new List<csWorkAfford> { entry(1, 2, 4), entry(1, 1, 5), entry(1, 1, 3, true), entry(2, 2, 6) };
            var all = selected.Select(e => new WorkAfford { WorkID = e.WorkID, PersonID = e.PersonID, Hours = e.Hours, isRevision = e.isRevision })
                .Append(new WorkAfford { WorkID = 1, PersonID = 1, Hours = 8 }).ToList();

            var data = new csProjectReportData { projectName = "Yacht 1", startDate = first, endDate = last, WorkEmployeePairs = csExcelHandler.ExtractEmployeeWorks(selected, works, all) };
            // The string given is printed as the first entry date in the header, and the call
            // returns true once the report is written.
            Assert.True(csExcelHandler.CreateProjectReport(data, "03.11.2026"));
            return Read(Path.Combine(desktop, $"Yacht 1_01.12.2026_14.12.2026_Metric-{metric}.xlsx"));
        }

        [Fact]
        public void TheProjectReportHasATablePerWorkARevisionTableAndTheTotals()
        {
            string[] rows = ProjectReport("Hours");

            // Hull plan: 4 + 5 = 9 of 16 is 56.25%; the first person's cumulative 16 is 5 + 8
            // older + 3 revision hours, so the work's cumulative is 16 + 4 = 20 and the variance
            // 16 − 20 = −4 (−25%). The grand total has estimate 24, actual 9 + 6 + 3 = 18 (75%),
            // cumulative 20 + 6 = 26 (108.33%) and variance −2.
            Assert.Equal(Rows(new[]
            {
                "Yacht 1|Date : 01.12.2026 - 14.12.2026|Metric:Hours|First Work Afford Entry Date: 03.11.2026",
                "",
                "Folder|Work|Employee|Estimated|Actual in Selected Date|Actual in Selected Date Percentage|Actual Cumulative|Actual Cumulative Percentage|Variance Cumulative|Percentage of Variance Cumulative",
                "",
                "Hull|Hull plan||16.00|9.00|56.25%|20.00|125.00%|-4.00|-25.00%",
                "||Anna||5.00|31.25%|16.00|100.00%",
                "||Ben||4.00|25.00%|4.00|25.00%",
                "Hull|Hull plan - Revision||16.00|3.00|18.75%|3.00|18.75%|13.00|81.25%",
                "||Anna||3.00|18.75%|3.00|18.75%",
                "Hull|Deck plan||8.00|6.00|75.00%|6.00|75.00%|2.00|25.00%",
                "||Ben||6.00|75.00%|6.00|75.00%",
                "Revision Total|||24.00|3.00|12.50%|3.00|12.50%|21.00|87.50%",
                "Grand Total|||24.00|18.00|75.00%|26.00|108.33%|-2.00|-8.33%",
            }), Rows(rows));
        }

        [Fact]
        public void InDaysTheHoursAreDividedByTheWorkingDayAndRounded()
        {
            string[] rows = ProjectReport("Days");

            // Values are hours divided by 8, shown to two places with halves going up (9 / 8 =
            // 1.125 shows as 1.13), and the percentages follow the rounded figures: 1.13 / 2 =
            // 56.50%, 0.63 / 2 = 31.50%, 0.38 / 2 = 19.00%.
            Assert.Equal("Yacht 1|Date : 01.12.2026 - 14.12.2026|Metric:Days|First Work Afford Entry Date: 03.11.2026", rows[0]);
            Assert.Equal("Hull|Hull plan||2.00|1.13|56.50%|2.50|125.00%|-0.50|-25.00%", rows[4]);
            Assert.Equal("||Anna||0.63|31.50%|2.00|100.00%", rows[5]);
            Assert.Equal("||Anna||0.38|19.00%|0.38|19.00%", rows[8]);
        }

        [Fact]
        public void TwoWorksOfOneNameInThePeriodGetATableEach()
        {
            Settings.Default.projectReportMetric = "Hours";
            // Both works are named Hull plan but have different ids and folders; the second
            // table's title gets ' (2)' and shows its own folder, Deck.
            var works = new List<Work> { new Work { ID = 1, Name = "Hull plan", EstimatedDuration = 2 }, new Work { ID = 2, Name = "Hull plan", EstimatedDuration = 1 } };
            var selected = new List<csWorkAfford> { new csWorkAfford { WorkID = 1, PersonID = 1, PersonName = "Anna", FolderName = "Hull", Hours = 4 },
                new csWorkAfford { WorkID = 2, PersonID = 1, PersonName = "Anna", FolderName = "Deck", Hours = 2 } };
            var data = new csProjectReportData { projectName = "Yacht 1", startDate = first, endDate = last, WorkEmployeePairs = csExcelHandler.ExtractEmployeeWorks(selected, works, new List<WorkAfford>()) };

            Assert.True(csExcelHandler.CreateProjectReport(data, "03.11.2026"));
            string[] rows = Read(Path.Combine(desktop, "Yacht 1_01.12.2026_14.12.2026_Metric-Hours.xlsx"));
            // Only the folder and title cells of each title row are compared.
            Assert.Equal(new[] { "Hull|Hull plan", "Deck|Hull plan (2)" }, rows.Where(r => r.Contains(" plan")).Select(r => string.Join("|", r.Split('|').Take(2))));
        }

        [Fact]
        public void ThePersonReportListsEachPersonsWorksByProjectThenWorkWithTheGrandTotal()
        {
            // All items share the same figures except the selected-date hours and their
            // percentage, which is hours × 10 and already in percent units, so 2.5 prints as
            // 25.00%.
            csWorkReportItem item(string project, string work, double hours) => new csWorkReportItem
            {
                ProjectName = project, FolderName = "Hull", DrawingNo = "VD-1", WorkName = work, Estimated = 10, ActualSelectedDate = hours, ActualSelectedDatePercentage = hours * 10,
                ActualCumulative = 8, ActualCumulativePercentage = 80, Variance = 2, VariancePercentage = 20, ActualCumulativeOfPerson = 40, ActualCumulativePercentageOfPerson = 50
            };
            var data = new csPersonReportData
            {
                StartDate = first, EndDate = last,
                Pairs = new Dictionary<string, List<csWorkReportItem>>
                {
                    { "Anna", new List<csWorkReportItem> { item("Yacht 2", "Deck plan", 1), item("Yacht 1", "Keel", 2), item("Yacht 1", "Hull plan", 2.5) } },
                    { "Ben", new List<csWorkReportItem> { item("Yacht 1", "Hull plan", 4) } },
                }
            };

            // The handler returns the path of the file it wrote.
            string file = csExcelHandler.CreatePersonReport(data);

            Assert.Equal(Path.Combine(desktop, "PersonBasedReport_01.12.2026_14.12.2026_Metric-Hours.xlsx"), file);
            // Each person's row sums the selected-date hours of their items (2.5 + 2 + 1 = 5.50),
            // their items are ordered by project and then by work name, and the grand total adds
            // the persons' sums: 5.50 + 4.00 = 9.50.
            Assert.Equal(Rows(new[]
            {
                "Date : 01.12.2026 - 14.12.2026|Metric:Hours",
                "",
                "Person|Project|Folder|Drawing Number|Work|Estimated|Actual in Selected Date|Actual in Selected Date Percentage|Actual Cumulative|Actual Cumulative Percentage|Variance Cumulative|Percentage of Variance Cumulative|Actual Cumulative Of Person|Actual Cumulative Percentage Of Person",
                "",
                "Anna||||||5.50",
                "|Yacht 1|Hull|VD-1|Hull plan|10.00|2.50|25.00%|8.00|80.00%|2.00|20.00%|40.00|50.00%",
                "|Yacht 1|Hull|VD-1|Keel|10.00|2.00|20.00%|8.00|80.00%|2.00|20.00%|40.00|50.00%",
                "|Yacht 2|Hull|VD-1|Deck plan|10.00|1.00|10.00%|8.00|80.00%|2.00|20.00%|40.00|50.00%",
                "Ben||||||4.00",
                "|Yacht 1|Hull|VD-1|Hull plan|10.00|4.00|40.00%|8.00|80.00%|2.00|20.00%|40.00|50.00%",
                "Grand Total||||||9.50",
            }), Rows(Read(file)));
        }

        /// <summary>
        /// Header row that the export writes; the expected rows below repeat the project name under
        /// Prj Seg.
        /// </summary>
        private const string tevziatHeader = "Emp No|Work Type|Prj Name|Prj Seg|Task Number|Task Name|WorkDate|Work Desc|Work Place|Work Hours|Trans To Hr";

        /// <summary>
        /// A time entry of the given day of the period; its activation id follows its drawing number (VD-1 gives A-1).
        /// </summary>
        private static csWorkAfford Entry(int person, string project, string drawing, string work, int day, double hours) =>
            new csWorkAfford { PersonID = person, ProjectName = project, DrawingNumber = drawing, WorkName = work, ActivationId = drawing?.Replace("VD", "A"), Date = first.AddDays(day), Hours = hours };

        [Fact]
        public void TheTevziatExportSortsTheEntriesAndTakesEmployeeNumbersFromTheLookup()
        {
            // Entries of two persons over two projects; the Keel entry has no drawing and so no
            // task number.
            var entries = new List<csWorkAfford>
            {
                Entry(2, "Yacht 1", "VD-2", "Deck plan", 1, 3.25), Entry(1, "Yacht 2", "VD-1", "Hull", 0, 7.5), Entry(1, "Yacht 1", "VD-1", "Hull plan", 2, 2),
                Entry(1, "Yacht 1", "VD-1", "Hull plan", 0, 1.5), Entry(1, "Yacht 1", null, "Keel", 4, 1),
            };

            // Only person 1 is in the lookup; person 2 falls back to its id as the employee
            // number.
            string file = csExcelHandler.CreateTevziatReport(first, last, entries, new Dictionary<int, string> { { 1, "E-001" } });

            // The file name goes on after the period with a part the test does not fix, hence
            // StartsWith.
            Assert.StartsWith(Path.Combine(desktop, "TevziatBilgileri_01.12.2026_14.12.2026_"), file);
            // Rows are sorted by person, then project, then task number with the empty one first,
            // then date, so Keel on day 4 comes before Hull plan on days 0 and 2; each row has
            // work type 'Proje', empty description and place, hours to two places and 'H'.
            Assert.Equal(Rows(new[]
            {
                tevziatHeader,
                "E-001|Proje|Yacht 1|Yacht 1||Keel|05.12.2026|||1.00|H",
                "E-001|Proje|Yacht 1|Yacht 1|A-1|Hull plan|01.12.2026|||1.50|H",
                "E-001|Proje|Yacht 1|Yacht 1|A-1|Hull plan|03.12.2026|||2.00|H",
                "E-001|Proje|Yacht 2|Yacht 2|A-1|Hull|01.12.2026|||7.50|H",
                "2|Proje|Yacht 1|Yacht 1|A-2|Deck plan|02.12.2026|||3.25|H",
            }), Rows(Read(file)));
        }

        [Fact]
        public void WithoutTheLookupThePersonIdIsTheEmployeeNumber()
        {
            // Without a lookup, person 7 is written as employee number 7.
            string file = csExcelHandler.CreateTevziatReport(first, last, new List<csWorkAfford> { Entry(7, "Yacht 1", "VD-1", "Hull", 3, 8) });
            Assert.Equal(new[] { tevziatHeader, "7|Proje|Yacht 1|Yacht 1|A-1|Hull|04.12.2026|||8.00|H" }, Read(file));
        }

        [Fact]
        public void NoEntriesGiveOnlyTheHeaderRow()
        {
            // An empty entry list still gives a file that holds the header.
            Assert.Equal(new[] { tevziatHeader }, Read(csExcelHandler.CreateTevziatReport(first, last, new List<csWorkAfford>())));
        }

        /// <summary>
        /// Formats each stored work of the project as '|'-joined fields, nulls as empty text,
        /// joined by ';' in the order getWorkRecords returns them; a project with no works gives
        /// "".
        /// </summary>
        private static string Saved(int project) => string.Join(";", repoWork.getWorkRecords().Where(w => w.ProjectID == project).Select(w =>
            $"{w.Name}|{w.JDOC}|{w.WBS}|{w.Sheet}|{w.FolderID}|{w.DisciplineID}|{w.Title}|{w.Subtitle}|{w.DrawingNo}|{w.EstimatedDuration}|{w.StartDate:dd.MM.yyyy}|{w.EndDate:dd.MM.yyyy}|{w.ResourceID}|{w.IsStarted}|{w.ActivationID}"));

        [Fact]
        public void WorksAreImportedFromThirteenColumnsIntoAProject()
        {
            // WorkRows adds the project, a folder Hull and a discipline Steel and returns their
            // ids.
            int project = WorkRows.Project(db, "Yacht 1"), hull = WorkRows.Named(db, "Folder", "Hull"), steel = WorkRows.Named(db, "Discipline", "Steel");
            // Thirteen-column layout; the second row names an unknown folder and discipline,
            // leaves title and dates empty and gives 1 estimated day.
            string file = Book(new object[] { "JDOC", "WBS", "Sheet", "Folder", "Discipline", "Title", "Subtitle", "Name", "Drawing No", "Estimated Days", "Start", "End", "Completed" },
                new object[] { "J-1", "W-1", "S-1", "Hull", "Steel", "Hull title", "Aft", "Hull plan", "VD-101", 2.5, first, last, "yes" },
                new object[] { null, null, null, "Nowhere", "Paint", null, null, "Deck plan", null, 1 });

            List<csWork> works = csExcelHandler.GetWorksFromFile(file);

            // 'yes' in Completed reads as true, and an empty cell as false.
            Assert.Equal(new[] { true, false }, works.Select(w => w.IsCompleted));
            // An unknown folder fails the whole import; an unknown discipline takes the company's new "General".
            bool saved = true;
            // Dialogs.Answer clicks the error message away; the call returns false, and the
            // project holds no works afterwards.
            Assert.NotEmpty(Dialogs.Answer("OK", () => saved = repoWork.CreateOrUpdateRecords(works, project)));
            Assert.False(saved);
            Assert.Equal("", Saved(project));
            // Once folder Nowhere exists the same works save; the empty title takes the work's
            // name, and the estimated days are stored as given (2.5 and 1).
            int nowhere = WorkRows.Named(db, "Folder", "Nowhere");
            Assert.True(repoWork.CreateOrUpdateRecords(works, project));
            int general = Convert.ToInt32(db.Value("SELECT [ID] FROM [Discipline] WHERE [Name] = 'General'"));
            Assert.Equal($"Hull plan|J-1|W-1|S-1|{hull}|{steel}|Hull title|Aft|VD-101|2.5|01.12.2026|14.12.2026|||;" +
                $"Deck plan||||{nowhere}|{general}|Deck plan|||1|||||", Saved(project));
        }

        [Fact]
        public void CompaniesThirteenAndEightImportElevenColumnsWithResourceStartedAndActivationId()
        {
            // Company 13, with durations shown in hours, reads the eleven-column layout of the
            // header below.
            csAppConfig.CompanyID = 13;
            csAppConfig.ShowDurationInHours = true;
            int project = WorkRows.Project(db, "Yacht 13", 13);
            int crane = db.Insert("scheduleClient", "INSERT INTO [Resource] ([Name], [CompanyID]) VALUES ('Crane', 13)");
            int hull = db.Insert("scheduleClient", "INSERT INTO [Folder] ([Name], [CompanyID]) VALUES ('Hull', 13)");
            // Resource 'crane' matches Crane without case, ' YES ' counts as started, ' A-7 ' is
            // trimmed, and 'maybe' is not read as started; the budgets 18, 4.5 and 9 hours are
            // stored as 2, 0.5 and 1, and Steel is no company-13 discipline, so every row gets
            // General.
            string file = Book(new object[] { "Folder", "Discipline", "Drawing No", "Name", "Budget(hours)", "Start", "End", "Completed", "Resource", "Started", "Activation" },
                new object[] { "Hull", "Steel", "VD-101", "Hull plan", 18, first, null, "no", "crane", " YES ", " A-7 " },
                new object[] { "Hull", "Steel", null, "Deck plan", 4.5, null, null, null, "Welder", "maybe" },
                new object[] { "Hull", "Steel", null, "Rail plan", 9, null, null, null, "Welder" });

            List<csWork> works = csExcelHandler.GetWorksFromFile(file);

            // The unknown resource is created once and both its rows get it.
            object welder = db.Value("SELECT group_concat([ID]) FROM [Resource] WHERE [Name] = 'Welder' AND [CompanyID] = 13");
            Assert.True(repoWork.CreateOrUpdateRecords(works, project));
            int general = Convert.ToInt32(db.Value("SELECT [ID] FROM [Discipline] WHERE [Name] = 'General' AND [CompanyID] = 13"));
            Assert.Equal($"Hull plan||||{hull}|{general}|Hull plan||VD-101|2|01.12.2026||{crane}|True|A-7;" +
                $"Deck plan||||{hull}|{general}|Deck plan|||0.5|||{welder}||;Rail plan||||{hull}|{general}|Rail plan|||1|||{welder}||", Saved(project));
        }

        [Theory]
        [InlineData(1, 9, "There is an empty 'Estimated Days' field in the rows!")]
        [InlineData(8, 4, "There is an empty 'Budget(hours)' field!")]
        public void AnEmptyEstimateStopsTheImport(int company, int estimateIndex, string message)
        {
            // Company 1 reads thirteen columns with Estimated Days at index 9, and company 8
            // eleven columns with Budget(hours) at index 4.
            csAppConfig.CompanyID = company;
            // Rows of 'x' text with a gap at the estimate index come before and after a row of 1s,
            // so a data row with an empty estimate follows a full one.
            var row = Enumerable.Repeat<object>("x", 11).ToArray();
            row[estimateIndex] = null;
            string file = Book(row, Enumerable.Repeat<object>(1, 11).ToArray(), row);
            // Starting from a list shows that the reader returned null after its message.
            List<csWork> works = new List<csWork>();

            var seen = Dialogs.Answer("OK", () => works = csExcelHandler.GetWorksFromFile(file));

            Assert.Contains(message, seen);
            Assert.Null(works);
        }

        [Fact]
        public void EquipmentIsImportedFromSeventeenColumnsAndSaved()
        {
            int project = WorkRows.Project(db, "Alpha");
            int deck = db.Insert("scheduleClient", "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES ('Deck', 1)");
            int pump = db.Insert("scheduleClient", "INSERT INTO [Equipment] ([EquipmentSystemID], [CompanyID], [GeneralDescription]) VALUES (@p0, 1, 'Pump')", deck);
            // Seventeen columns: system, sub-category, pose, description, position, quantity and
            // brand first; fire class at index 13, the drawing flag at 14, the ordered flag at 15
            // and the weight text at 16.
            object[] row(string system, string sub, string pose, string description, int quantity, string drawing, string ordered) =>
                new object[] { system, sub, pose, description, "Bow", quantity, "Lewmar", "W1", "note", "300", "WT", "1x2", "1x3", "A60", drawing, ordered, "12.5" };
            // 'deck' matches Deck without case and 'PUMP' matches the catalog Pump; the third row
            // has no description and the fourth has quantity 0.
            string file = Book(Enumerable.Repeat<object>("Head", 17).ToArray(), row("deck", "Fwd", "P1", "Winch", 2, "x", "No"), row("Deck", "Fwd", "P2", "PUMP", 1, "yes", "1"),
                row("Hull", "Aft", "P3", "", 3, null, "TRUE"), row("Hull", "Aft", "P4", "Skipped", 0, null, null));

            var (equipment, projectEquipment, systems, subCategories) = csExcelHandler.GetEquipmentFromFile(file, 1, project);

            // New systems, sub-categories and equipment get placeholder ids −1, −2 and so on per
            // kind, and new items refer to each other by them: Aft (−2) belongs to the new Hull
            // (−1).
            Assert.Equal($"Deck {deck}|Hull -1", string.Join("|", systems.Select(s => $"{s.Name} {s.ID}")));
            Assert.Equal($"Fwd -1 {deck}|Aft -2 -1", string.Join("|", subCategories.Select(s => $"{s.Name} {s.ID} {s.EquipmentSystemID}")));
            // The matched Pump keeps its id, the empty description takes the sub-category name
            // Aft, and the quantity-0 row yields nothing.
            Assert.Equal($"Pump {pump}|Winch -1 {deck} -1 Lewmar A60 12.5|Aft -2 -1 -2 Lewmar A60 12.5", string.Join("|", equipment.Select(e =>
                e.ID == pump ? $"Pump {pump}" : $"{e.GeneralDescription} {e.ID} {e.EquipmentSystemID} {e.EquipmentSubCategoryID} {e.Brand} {e.FireClass} {e.Weight}")));
            // Drawing 'x' and 'yes' read as true and an empty cell as false; ordered 'No' reads as
            // false, '1' and 'TRUE' as true.
            Assert.Equal($"-1 2 P1 Bow True False|{pump} 1 P2 Bow True True|-2 3 P3 Bow False True", string.Join("|", projectEquipment.Select(p =>
                $"{p.EquipmentID} {p.Quantity} {p.PoseNumber} {p.Position} {p.HasDrawing} {p.IsOrdered}")));

            // The save returns (2, 3) and stores three Scheduler rows; the existing Pump gets no
            // sub-category though its row named Fwd.
            Assert.Equal((2, 3), repoEquipment.excelImportAdd(systems, subCategories, equipment, projectEquipment));
            Assert.Equal("Winch|Deck|Fwd|2|P1|1;Pump|Deck||1|P2|1;Aft|Hull|Aft|3|P3|0", db.Value(
                "SELECT group_concat(d, ';') FROM (SELECT e.[GeneralDescription] || '|' || s.[Name] || '|' || ifnull(c.[Name], '') || '|' || p.[Quantity] || '|' || p.[PoseNumber] || '|' || p.[HasDrawing] AS d " +
                "FROM [ProjectEquipment] p JOIN [Equipment] e ON e.[ID] = p.[EquipmentID] JOIN [EquipmentSystem] s ON s.[ID] = e.[EquipmentSystemID] " +
                "LEFT JOIN [EquipmentSubCategory] c ON c.[ID] = e.[EquipmentSubCategoryID] WHERE p.[ProjectID] = @p0 AND p.[Source] = 'Scheduler' ORDER BY p.[ID])", project));
        }

        [Fact]
        public void AnEquipmentsSubCategoryIsTakenFromItsOwnSystem()
        {
            // Both systems have a sub-category Fwd; the row names Hull, so Hull's Fwd must be
            // chosen over Deck's, which was added first.
            int deck = db.Insert("scheduleClient", "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES ('Deck', 1)");
            int hull = db.Insert("scheduleClient", "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES ('Hull', 1)");
            db.Insert("scheduleClient", "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES ('Fwd', @p0)", deck);
            int hullFwd = db.Insert("scheduleClient", "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES ('Fwd', @p0)", hull);
            // Six columns are enough here: a header row, then one data row.
            string file = Book(Enumerable.Repeat<object>("Head", 6).ToArray(), new object[] { "Hull", "Fwd", "P1", "Hatch", "Bow", 1 });

            var (equipment, _, _, _) = csExcelHandler.GetEquipmentFromFile(file, 1, WorkRows.Project(db, "Alpha"));

            Assert.Equal($"Hatch {hull} {hullFwd}", string.Join("|", equipment.Select(e => $"{e.GeneralDescription} {e.EquipmentSystemID} {e.EquipmentSubCategoryID}")));
        }

        [Fact]
        public void AnEmptySheetGivesNoAssignmentsAndNoNotes()
        {
            // Book with no rows writes an empty sheet.
            var (assignments, notes) = csExcelHandler.GetAssignmentsFromFile(Book(), WorkRows.Project(db, "Alpha"), 1);
            Assert.Empty(assignments);
            Assert.Empty(notes);
        }

        [Fact]
        public void MeetingRowsBecomeNotesAndActionRowsAssignments()
        {
            // Adds the project, a user and a meeting of that project; the user id put in Settings
            // becomes each assignment's AssignedByID.
            int project = WorkRows.Project(db, "Alpha"), ana = WorkRows.User(db, "Ana");
            int meeting = db.Insert("scheduleClient", "INSERT INTO [Meeting] ([Name], [Date], [ProjectID]) VALUES ('Kickoff', @p0, @p1)", first, project);
            Settings.Default.userId = ana;
            // Four rows: an Action with a lower-case responsible and a due date, an Info row, an
            // Action for an unknown responsible due 'soon', and a row typed 'action' in lower
            // case.
            string file = Book(new object[] { "No", "Text", "Type", "Responsible", "Due" }, new object[] { 1, "Fix hatch", "Action", "ana", last },
                new object[] { 2, "Paint chosen", "Info" }, new object[] { 3, "Order winch", "Action", "Nobody", "soon" }, new object[] { 4, "Weld", "action", "Ana" });

            var (assignments, notes) = csExcelHandler.GetAssignmentsFromFile(file, project, meeting);

            // Only rows typed exactly 'Action' become assignments, so 'action' does not; the
            // unparsable 'soon' leaves the deadline empty, and every assignment is Pending.
            Assert.Equal($"Fix hatch|ana|{last}|Pending|{project}|{ana};Order winch|Nobody||Pending|{project}|{ana}", string.Join(";", assignments.Select(a =>
                $"{a.WorkName}|{a.AssignedToName}|{a.Deadline}|{a.Status}|{a.ProjectID}|{a.AssignedByID}")));
            // Every row becomes a note with its type and responsible as written, tied to the
            // meeting.
            Assert.Equal($"Fix hatch|Action|ana|{last};Paint chosen|Info||;Order winch|Action|Nobody|;Weld|action|Ana|", string.Join(";", notes.Select(n =>
                $"{n.Text}|{n.Type}|{n.Responsible}|{n.DueDate}")));
            Assert.All(notes, n => Assert.Equal(meeting, n.MeetingID));

            // The Action whose responsible is no user is left out and flagged.
            Assert.Equal((false, true), repoMeetings.createMeetingNote(notes, project));
            // The lower-case responsible matches the user without case, so one assignment is
            // stored; the first flag is false because nothing was a duplicate.
            Assert.Equal((false, true), repoAssignment.createAssignments(assignments));
            Assert.Equal($"Fix hatch {ana} Pending", db.Value("SELECT group_concat([WorkName] || ' ' || [AssignedToID] || ' ' || [Status]) FROM [Assignment]"));
            // Three of the four notes are stored.
            Assert.Equal(3L, db.Value("SELECT COUNT(*) FROM [MeetingNote]"));

            // The same file again: every note and the assignment are duplicates.
            (assignments, notes) = csExcelHandler.GetAssignmentsFromFile(file, project, meeting);
            // The repeated run turns the first flag true as well, while the counts stay at three
            // notes and one assignment.
            Assert.Equal((true, true), repoMeetings.createMeetingNote(notes, project));
            Assert.Equal((true, true), repoAssignment.createAssignments(assignments));
            Assert.Equal(3L, db.Value("SELECT COUNT(*) FROM [MeetingNote]"));
            Assert.Equal(1L, db.Value("SELECT COUNT(*) FROM [Assignment]"));
        }
    }
}
