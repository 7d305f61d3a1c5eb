/*
 * Integration tests of the work repository, each run against its own schedule database. WorkRows
 * seeds rows with parameterised inserts and reads single columns back. WorkTests drives repoWork
 * and ReportProjectCache, then checks the stored columns. Each WorkTests instance creates a
 * TestDatabase, seeds one user, one project, one Hull folder and one Steel discipline, and
 * disposes the database at the end. Dialogs.Answer picks the button for any prompt the repository
 * raises and returns the prompt text. Some tests first set shared static settings, the current
 * user ID and the hours in a work day, that the code under test reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Logic;
using BraraVel.Logic.Objects;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// Rows of the schedule database for the assignment, work, time entry and notification tests;
    /// each insert returns the new row's ID.
    /// </summary>
    internal static class WorkRows
    {
        /// <summary>
        /// Runs a query on the scheduleClient connection and returns its single scalar; tests also
        /// use it for one-off inserts whose result they ignore.
        /// </summary>
        public static object Value(this TestDatabase db, string sql, params object[] values) => db.Scalar("scheduleClient", sql, values);

        public static object Column(this TestDatabase db, string table, string column, int id) => db.Value($"SELECT [{column}] FROM [{table}] WHERE [ID] = @p0", id);

        private static int insert(TestDatabase db, string table, string columns, params object[] values)
        {
            // Builds one placeholder per value, e.g. three values give "@p0, @p1, @p2", the same
            // @pN naming that Column binds.
            string parameters = string.Join(", ", values.Select((v, i) => "@p" + i));
            return db.Insert("scheduleClient", $"INSERT INTO [{table}] ({columns}) VALUES ({parameters})", values);
        }

        /// <summary>
        /// Users go to company 1, the same company Named and the default Project use, so
        /// company-scoped lookups find them together.
        /// </summary>
        public static int User(TestDatabase db, string name, string status = "Engineer") => insert(db, "User", "[Name], [Status], [CompanyID]", name, status, 1);

        public static int Project(TestDatabase db, string name, int company = 1) => insert(db, "Project", "[Name], [CompanyID], [IsComplete]", name, company, false);

        /// <summary>
        /// A Department, Folder or Discipline of company 1.
        /// </summary>
        public static int Named(TestDatabase db, string table, string name) => insert(db, table, "[Name], [CompanyID]", name, 1);

        /// <summary>
        /// AddedByID is fixed at 0 and Completed at false; the drawing number, activation ID and
        /// dates default to null so tests can leave them unset.
        /// </summary>
        public static int Work(TestDatabase db, int project, int folder, int discipline, string name, double estimate = 1,
            string drawingNo = null, string activationId = null, DateTime? start = null, DateTime? end = null)
        {
            return insert(db, "Work", "[Name], [EstimatedDuration], [Completed], [ProjectID], [AddedByID], [FolderID], [DisciplineID], [DrawingNo], [ActivationID], [StartDate], [EndDate]",
                name, estimate, false, project, 0, folder, discipline, drawingNo, activationId, start, end);
        }

        /// <summary>
        /// The work ID and assignee are nullable, and CreateDate is stamped with the current time.
        /// </summary>
        public static int Assignment(TestDatabase db, int project, int department, int? work, string workName, int? to, int by, int? controller,
            string status, int priority = 1, DateTime? deadline = null)
        {
            return insert(db, "Assignment", "[ProjectID], [DepartmentID], [WorkID], [WorkName], [AssignedToID], [AssignedByID], [ControllerID], [Status], [Priority], [Deadline], [CreateDate]",
                project, department, work, workName, to, by, controller, status, priority, deadline, DateTime.Now);
        }

        public static int Message(TestDatabase db, int assignment, int owner, string text, string ownerStatus = "Responsible")
        {
            return insert(db, "AssignmentMessage", "[AssignmentID], [OwnerID], [OwnerStatus], [Text], [CreateDate]", assignment, owner, ownerStatus, text, DateTime.Now);
        }

        /// <summary>
        /// A person's time entry on a work; OVERWORK and isRevision are false and Detail is fixed
        /// text, while status is passed through so tests can mix approved, rejected and null
        /// entries.
        /// </summary>
        public static int Afford(TestDatabase db, int work, int project, int person, DateTime date, double hours, string status)
        {
            return insert(db, "WorkAfford", "[WorkID], [ProjectID], [PersonID], [Date], [Hours], [Status], [OVERWORK], [isRevision], [Detail]",
                work, project, person, date, hours, status, false, false, "detail");
        }

        /// <summary>
        /// Links a master user to a child user in the Hiearchy table; the inserted ID is discarded.
        /// </summary>
        public static void Hierarchy(TestDatabase db, int master, int child) => insert(db, "Hiearchy", "[MasterUserID], [ChildUserID]", master, child);
    }

    /// <summary>
    /// Tags the tests here with the TestDatabase trait name and the value sqlite, so a runner can
    /// filter them by that trait.
    /// </summary>
    [Trait(TestDatabase.Trait, "sqlite")]
    public class WorkTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own database and fresh
        /// IDs.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        private readonly int anna, project, hull, steel;

        /// <summary>
        /// Seeds the rows every test shares; no Work rows are seeded, so the first work a test adds
        /// has ID 1, which some tests read back directly.
        /// </summary>
        public WorkTests()
        {
            anna = WorkRows.User(db, "Anna");
            project = WorkRows.Project(db, "Yacht 1");
            hull = WorkRows.Named(db, "Folder", "Hull");
            steel = WorkRows.Named(db, "Discipline", "Steel");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// The work's columns as text, comma separated.
        /// </summary>
        private string text(int id, params string[] columns) => string.Join(",", columns.Select(c => Convert.ToString(db.Column("Work", c, id))));

        /// <summary>
        /// Template work that later calls match by drawing number; ActivationId carries spaces, and
        /// the first test shows it stored trimmed as 12.
        /// </summary>
        private csWork frame()
        {
            return new csWork { ProjectID = project, FolderID = hull, FolderName = "Hull", DisciplineID = steel, Name = "Frame", DrawingNo = "A-01", EstimatedDays = 2, ActivationId = " 12 " };
        }

        [Fact]
        public void OneWorkIsAddedThenUpdatedSkippedOrCancelledThroughTheConflictDialog()
        {
            // AddOrUpdateSingleRecord takes the adding user from this shared setting, as AddedByID
            // equalling anna shows below; Title also receives the work's name.
            Properties.Settings.Default.userId = anna;
            Assert.Equal(repoWork.SaveWorkResult.Added, repoWork.AddOrUpdateSingleRecord(frame(), "Drawing"));
            Assert.Equal($"12,Frame,{anna}", text(1, "ActivationID", "Title", "AddedByID"));

            // The same drawing number in lower case with spaces still matches the existing work,
            // so the repository asks what to do; the empty activation ID leaves the stored 12
            // unchanged.
            var again = frame();
            again.DrawingNo = " a-01 ";
            again.Name = "Frame 2";
            again.ActivationId = "";
            // Dialogs.Answer clicks the named button on the prompt this call raises and returns
            // the prompt text, which reports one existing work.
            var seen = Dialogs.Answer("Update Existing", () => Assert.Equal(repoWork.SaveWorkResult.Updated, repoWork.AddOrUpdateSingleRecord(again, "Drawing")));
            Assert.Contains("1 work(s) already exist. Update them, skip them, or cancel?", seen);
            Assert.Equal("Frame 2,12", text(1, "Name", "ActivationID"));

            // Skip and Cancel both leave the row untouched: its name stays Frame 2 and no second
            // row is added.
            again.Name = "Frame 3";
            Dialogs.Answer("Skip Existing", () => Assert.Equal(repoWork.SaveWorkResult.Skipped, repoWork.AddOrUpdateSingleRecord(again, "Drawing")));
            Dialogs.Answer("Cancel", () => Assert.Equal(repoWork.SaveWorkResult.Cancelled, repoWork.AddOrUpdateSingleRecord(again, "Drawing")));
            Assert.Equal("Frame 2", text(1, "Name"));
            Assert.Equal(1L, db.Value("SELECT COUNT(*) FROM [Work]"));
        }

        [Fact]
        public void ABatchMatchesFoldersAndDisciplinesByNameAndMakesGeneral()
        {
            // Existing work that the import's first row matches through folder, discipline and
            // drawing number compared without regard to case.
            int existing = WorkRows.Work(db, project, hull, steel, "Frame", 1, "A-01");
            // A Deck folder of company 2 is added first, so the import must pick the company 1
            // Deck and not just any folder of that name.
            db.Value("INSERT INTO [Folder] ([Name], [CompanyID]) VALUES ('Deck', 2)");
            int deck = WorkRows.Named(db, "Folder", "Deck");
            var works = new List<csWork>
            {
                new csWork { FolderName = "Hull", DisciplineName = "Steel", DrawingNo = "a-01", Name = "Frame new", EstimatedDays = 3, ActivationId = "5" },
                new csWork { FolderName = "Deck", DisciplineName = "Unknown", Name = "Rail", EstimatedDays = 1, ActivationId = "0" }
            };

            Dialogs.Answer("Update Existing", () => Assert.True(repoWork.CreateOrUpdateRecords(works, project)));

            // The update takes the new estimate and activation ID but keeps the existing name
            // Frame, not Frame new.
            Assert.Equal("Frame,3,5", text(existing, "Name", "EstimatedDuration", "ActivationID"));
            // An unknown discipline name resolves to the General discipline of company 1.
            object general = db.Value("SELECT [ID] FROM [Discipline] WHERE [Name] = 'General' AND [CompanyID] = 1");
            // The new row gets ID 2 and type Scope, and an ActivationId of 0 is stored as empty.
            Assert.Equal($"{deck},{general},Scope,", text(2, "FolderID", "DisciplineID", "Type", "ActivationID"));
        }

        [Fact]
        public void ABatchWithRepeatedOrTakenActivationIdsIsRefused()
        {
            // Activation ID 9 belongs to a work of another project, so a clash is checked across
            // all projects, not per project.
            WorkRows.Work(db, WorkRows.Project(db, "Yacht 2"), hull, steel, "Mast", 1, null, "9");
            var repeated = new List<csWork> { new csWork { FolderName = "Hull", Name = "A", ActivationId = "7" }, new csWork { FolderName = "Hull", Name = "B", ActivationId = " 7" } };
            var taken = new List<csWork> { new csWork { FolderName = "Hull", Name = "C", ActivationId = "9" } };

            // Values equal after trimming, 7 and " 7", count as repeated; each refused batch shows
            // one message, answered with OK, and returns false.
            Assert.Contains("Duplicate ActivationId values were found in the import file:\n\n7", Dialogs.Answer("OK", () => Assert.False(repoWork.CreateOrUpdateRecords(repeated, project))));
            Assert.Contains("The following ActivationId values already belong to another work:\n\n9 -> C\n", Dialogs.Answer("OK", () => Assert.False(repoWork.CreateOrUpdateRecords(taken, project))));
            // Neither refused batch inserted anything, so only Mast remains.
            Assert.Equal(1L, db.Value("SELECT COUNT(*) FROM [Work]"));
        }

        [Fact]
        public void MissingActivationIdsContinueAfterTheHighestNumberOfAnyProject()
        {
            int other = WorkRows.Project(db, "Yacht 2");
            // The highest numeric activation ID in any project is 12; X9 is not a number and does
            // not count.
            foreach (string id in new[] { "7", "12", "X9" })
                WorkRows.Work(db, other, hull, steel, "Old " + id, 1, null, id);
            // A NULL and an empty activation ID both count as missing.
            int first = WorkRows.Work(db, project, hull, steel, "B", 1, null, null);
            int second = WorkRows.Work(db, project, hull, steel, "A", 1, null, "");

            repoWork.EnsureActivationIdsForProject(project);

            // Numbering follows row order, not name: first (named B) gets 13, second (named A)
            // gets 14.
            Assert.Equal("13,14", text(first, "ActivationID") + "," + text(second, "ActivationID"));
        }

        [Fact]
        public void GridRowsSumTheLoggedDaysUpToTheDate()
        {
            // Shared static setting that turns logged hours into days.
            csAppConfig.companyDayWorkHour = 8;
            int work = WorkRows.Work(db, project, hull, steel, "Frame", 2);
            WorkRows.Work(db, project, hull, steel, "Deck", 1);
            // Three 8-hour entries fall before the cutoff passed below and one falls after it, so
            // Frame shows 24 / 8 = 3 days.
            foreach (int day in new[] { 1, 2, 3, 9 })
                WorkRows.Afford(db, work, project, anna, new DateTime(2026, 1, day), 8, "TLApproved");

            var rows = repoWork.GetWorkGridData(project, new DateTime(2026, 1, 5));

            // Rows come in insertion order, Phase is the folder name, and a work with no entries
            // shows 0.
            Assert.Equal(new[] { ("Frame", "Hull", "Steel", 3.0), ("Deck", "Hull", "Steel", 0.0) }, rows.Select(r => (r.Name, r.Phase, r.Discipline, r.Actual)));
        }

        [Fact]
        public void StartedAndCompletedFlagsAreSetAndRead()
        {
            int work = WorkRows.Work(db, project, hull, steel, "Frame");
            // Both setters take a list of IDs; here they mark one work as started and as
            // completed.
            repoWork.updateStartedStatus(new List<int> { work }, true);
            repoWork.updateStatus(new List<int> { work }, true);
            Assert.Equal("True", text(work, "IsStarted"));
            Assert.True(repoWork.isCompleted(work));
            // An ID with no row reads as not completed rather than failing.
            Assert.False(repoWork.isCompleted(99));
        }

        [Fact]
        public void AProjectsWorksComeAllAssignedUnassignedAndAsObjects()
        {
            int frameId = WorkRows.Work(db, project, hull, steel, "Frame", 2.5);
            int deckId = WorkRows.Work(db, project, hull, steel, "Deck");
            // Mast belongs to another project and must not appear in the lists below.
            WorkRows.Work(db, WorkRows.Project(db, "Yacht 2"), hull, steel, "Mast");
            WorkRows.Assignment(db, project, 1, frameId, "Frame", anna, anna, null, "Pending");
            // Entries count toward CurrentTotalHours whatever their status, null or TLRejected: 6
            // + 4 = 10.
            WorkRows.Afford(db, frameId, project, anna, new DateTime(2026, 1, 1), 6, null);
            WorkRows.Afford(db, frameId, project, anna, new DateTime(2026, 1, 2), 4, "TLRejected");
            csAppConfig.companyDayWorkHour = 8;

            // Works come sorted by name, Deck before Frame, and only Frame has an assignment.
            Assert.Equal(new[] { "Deck", "Frame" }, repoWork.getWorkRecordsOfProject(project).Select(w => w.Name));
            Assert.Equal(new[] { "Hull", "Hull" }, repoWork.GetWorksByProject(project).Select(w => w.Folder.Name));
            Assert.Equal(new[] { deckId }, repoWork.getUnAssignedWorkRecordsOfProject(project).Select(w => w.ID));
            Assert.Equal(new[] { frameId }, repoWork.getAssignedWorkRecordsOfProject(project).Select(w => w.ID));
            // Index 1 is Frame in name order; EstimatedHours is 2.5 days × 8 hours = 20.
            csWork frameObject = repoWork.getWorkObjectsOfProject(project)[1];
            Assert.Equal(("Yacht 1", "Hull", "Steel", 20.0, 10.0, 2.5), (frameObject.ProjectName, frameObject.FolderName, frameObject.DisciplineName, frameObject.EstimatedHours, frameObject.CurrentTotalHours, frameObject.EstimatedDays));
        }

        [Fact]
        public void TheUsersWorksAreFilteredByDisciplineAndName()
        {
            int boss = WorkRows.User(db, "Boss");
            int paint = WorkRows.Named(db, "Discipline", "Paint");
            int frameId = WorkRows.Work(db, project, hull, steel, "Frame");
            int fairing = WorkRows.Work(db, project, hull, paint, "Fairing");
            WorkRows.Work(db, project, hull, steel, "Deck");
            // Anna is the assignee of Frame and the controller of Fairing; Deck has no assignment.
            WorkRows.Assignment(db, project, 1, frameId, "Frame", anna, boss, null, "Pending");
            WorkRows.Assignment(db, project, 1, fairing, "Fairing", boss, boss, anna, "Pending");

            // With All, anna sees the works she is assigned to or controls, sorted by name, and
            // Deck is left out.
            Assert.Equal(new[] { "Fairing", "Frame" }, repoWork.getWorkObjectsOfProject(project, new List<string> { "All" }, new List<int>(), anna).Select(w => w.Name));
            // The discipline filter takes the names and their matching IDs together.
            Assert.Equal(new[] { "Frame" }, repoWork.getWorkObjectsOfProject(project, new List<string> { "Steel" }, new List<int> { steel }, anna).Select(w => w.Name));
            // The last argument narrows the result by name text, here Fra.
            Assert.Equal(new[] { "Frame" }, repoWork.getWorkObjectsOfProject(project, new List<string> { "All" }, new List<int>(), anna, "Fra").Select(w => w.Name));
            Assert.Equal(new[] { "Fairing" }, repoWork.getWorkObjectsOfProject(project, new List<string> { "Steel", "Paint" }, new List<int> { steel, paint }, anna, "Fai").Select(w => w.Name));
            // A user with no assignments gets an empty list.
            Assert.Empty(repoWork.getWorkObjectsOfProject(project, new List<string> { "All" }, new List<int>(), boss + 1));
        }

        [Fact]
        public void NamesAndObjectsAreFoundById()
        {
            int work = WorkRows.Work(db, project, hull, steel, "Frame", 2, "A-01", "3");
            Assert.Equal(("Yacht 1", "Frame"), repoWork.GetProjectAndWorkNameById(work));
            // A missing ID gives two empty strings here, while getWorkNameByWorkId gives null; a
            // found name joins project and work with a hyphen.
            Assert.Equal(("", ""), repoWork.GetProjectAndWorkNameById(99));
            Assert.Equal("Yacht 1-Frame", repoWork.getWorkNameByWorkId(work));
            Assert.Null(repoWork.getWorkNameByWorkId(99));
            csWork found = repoWork.getWorkObject(work);
            Assert.Equal(("Hull", hull, steel, "A-01", "3", 2.0), (found.FolderName, found.FolderID, found.DisciplineID, found.DrawingNo, found.ActivationId, found.EstimatedDays));
        }

        [Fact]
        public void UpdatingAWorkRenamesItsAssignmentsAndMovingChangesPhaseAndDiscipline()
        {
            int work = WorkRows.Work(db, project, hull, steel, "Frame", 2, "A-01", "3");
            int assignment = WorkRows.Assignment(db, project, 1, work, "Frame", anna, anna, null, "Pending");
            csWork changed = repoWork.getWorkObject(work);
            changed.Name = "Frames";
            // A blank activation ID is stored as empty, and Completed follows IsCompleted.
            changed.ActivationId = " ";
            changed.IsCompleted = true;

            repoWork.updateRecord(changed);
            Assert.Equal("Frames,,True", text(work, "Name", "ActivationID", "Completed"));
            // Renaming a work also rewrites the WorkName of its assignments.
            Assert.Equal("Frames", db.Value("SELECT [WorkName] FROM [Assignment] WHERE [ID] = @p0", assignment));

            int deck = WorkRows.Named(db, "Folder", "Deck"), paint = WorkRows.Named(db, "Discipline", "Paint");
            // Moves the listed works to the given folder and discipline.
            repoWork.updateRecordsPhaseDiscipline(new List<int> { work }, deck, paint);
            Assert.Equal($"{deck},{paint}", text(work, "FolderID", "DisciplineID"));
        }

        [Fact]
        public void DeletingWorksTakesEverythingHangingOnThem()
        {
            int work = WorkRows.Work(db, project, hull, steel, "Frame");
            int kept = WorkRows.Work(db, project, hull, steel, "Deck");
            int assignment = WorkRows.Assignment(db, project, 1, work, "Frame", anna, anna, null, "Pending");
            WorkRows.Message(db, assignment, anna, "hi");
            db.Value("INSERT INTO [QAReport] ([ProjectID], [QASubjectID], [WorkID], [UserID], [Date]) VALUES (@p0, 1, @p1, @p2, @p3)", project, work, anna, DateTime.Now);
            // QAReportID 1 points at the report just inserted, the only one in this database.
            db.Value("INSERT INTO [QAReportItem] ([QAReportID], [QAReportItemTypeID], [IsControlled]) VALUES (1, 1, 1)");
            db.Value("INSERT INTO [WorkDetail] ([WorkID]) VALUES (@p0)", work);
            WorkRows.Afford(db, work, project, anna, DateTime.Today, 2, null);

            // Deleting one work removes its assignments, their messages, its QA reports and their
            // items, its details and its time entries, and leaves the other work.
            repoWork.deleteRecords(new List<int> { work });

            Assert.Equal(kept.ToString(), db.Value("SELECT group_concat([ID]) FROM [Work]"));
            foreach (string table in new[] { "Assignment", "AssignmentMessage", "QAReport", "QAReportItem", "WorkDetail", "WorkAfford" })
                Assert.Equal(0L, db.Value($"SELECT COUNT(*) FROM [{table}]"));
        }

        [Fact]
        public void TheProjectCacheKeepsTheFirstListAndTheGanttCacheTheLast()
        {
            List<Work> first = new List<Work>(), second = new List<Work>();
            // The caches are static and outlive each test, so they are cleared first.
            ReportProjectCache.ClearReportProjectCache();
            ReportProjectCache.AddToReportProjectCache(1, first);
            // The project cache keeps the first list added for a key and ignores later adds, while
            // the Gantt cache keeps the last.
            ReportProjectCache.AddToReportProjectCache(1, second);
            ReportProjectCache.AddToReportGanttCache(1, first);
            ReportProjectCache.AddToReportGanttCache(1, second);
            ReportProjectCache.AddToReportGanttCache(2, second);
            ReportProjectCache.AddToReportProjectCache(2, second);
            Assert.Same(first, ReportProjectCache.GetFromReportProjectCache(1));
            Assert.Same(second, ReportProjectCache.GetFromReportGanttCache(1));

            // Removing a key from the project cache also drops it from the Gantt cache.
            ReportProjectCache.RemoveFromReportProjectCache(1);
            Assert.Null(ReportProjectCache.GetFromReportProjectCache(1));
            Assert.Null(ReportProjectCache.GetFromReportGanttCache(1));
            // Clearing empties both caches, including key 2 added to each above.
            ReportProjectCache.ClearReportProjectCache();
            Assert.Null(ReportProjectCache.GetFromReportGanttCache(2) ?? ReportProjectCache.GetFromReportProjectCache(2));
        }
    }
}
