/*
 * Tests the assignment and message repositories against a test database, plus two small string
 * helpers. Each test gets its own TestDatabase from the field initializer. The constructor seeds
 * two users, a project, a department and one work item through WorkRows, and Dispose releases the
 * database after the test. The assignment helper inserts rows directly with those ids, while data
 * builds an unsaved csAssignment for the repository's create and update methods. Results are
 * checked by reading single columns or running raw SQL. Calls that show a dialog are wrapped in
 * Dialogs.Answer with "OK", and the text it returns is searched for the expected message.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using BraraVel.DataAccessLayer;
using BraraVel.Logic.Enums;
using BraraVel.Logic.Handlers;
using BraraVel.Logic.Objects;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// The trait tag lets a test run include or filter out the classes that need the SQLite-backed
    /// database.
    /// </summary>
    [Trait(TestDatabase.Trait, "sqlite")]
    public class AssignmentTests : IDisposable
    {
        /// <summary>
        /// xUnit creates a new instance of the class for every test, so each test starts from a new
        /// TestDatabase and the rows seeded by the constructor.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// Ids returned by WorkRows for the seeded rows; the tests compare repository output
        /// against them.
        /// </summary>
        private readonly int anna, boss, project, department, work;

        public AssignmentTests()
        {
            anna = WorkRows.User(db, "Anna");
            boss = WorkRows.User(db, "Boss", "TeamLeader");
            project = WorkRows.Project(db, "Yacht 1");
            department = WorkRows.Named(db, "Department", "Design");
            // The work is filed under a folder and a discipline of the seeded project. Its name
            // matches the default workName of both helpers, so their rows all point at the same
            // work.
            work = WorkRows.Work(db, project, WorkRows.Named(db, "Folder", "Hull"), WorkRows.Named(db, "Discipline", "Steel"), "Frame");
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Inserts an assignment straight into the table for the seeded project, department and
        /// work, assigned by boss, and returns the new row's id. The assignee defaults to anna and
        /// the controller to none.
        /// </summary>
        private int assignment(string status, int? to = null, int? controller = null, string workName = "Frame")
        {
            return WorkRows.Assignment(db, project, department, work, workName, to ?? anna, boss, controller, status);
        }

        /// <summary>
        /// Reads one column of one Assignment row by id; empty columns come back as DBNull.Value,
        /// which several asserts compare against.
        /// </summary>
        private object column(string column, int id) => db.Column("Assignment", column, id);

        /// <summary>
        /// Builds an unsaved record with priority 2. A null assignee lets a batch name the user
        /// through AssignedToName instead.
        /// </summary>
        private csAssignment data(int? to, string status = "Pending")
        {
            return new csAssignment { AssignedToID = to, AssignedByID = boss, ProjectID = project, WorkID = work, WorkName = "Frame", DepartmentID = department, Priority = 2, Status = status };
        }

        [Fact]
        public void CreatingTheSameAssignmentTwiceIsReportedAsExisting()
        {
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoAssignment.createAssignment(data(anna)));
            // A second create with the same assignee and work returns AlreadyExist and inserts
            // nothing, so the count stays at 1.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.AlreadyExist, repoAssignment.createAssignment(data(anna)));
            Assert.Equal(1L, db.Value("SELECT COUNT(*) FROM [Assignment]"));
            // In the new database the first row gets ID 1.
            Assert.Equal(boss, Convert.ToInt32(column("AssignedByID", 1)));
        }

        [Fact]
        public void ABatchFindsAssigneesByNameAndSkipsUnknownNamesAndDuplicates()
        {
            // An existing boss row on the same work makes the "BOSS" entry of the batch a
            // duplicate.
            assignment("Pending", to: boss);
            // The names differ in case from the stored users, so matching is expected to ignore
            // case, while "Nobody" matches no user at all.
            var batch = new[] { "anna", "Nobody", "BOSS" }.Select(name => { var a = data(null); a.AssignedToName = name; return a; }).ToList();

            var result = repoAssignment.createAssignments(batch);

            Assert.True(result.duplicateFound);
            Assert.True(result.userNotIdentified);
            // Only the anna entry is inserted, as row 2, next to the boss row made above.
            Assert.Equal(anna, Convert.ToInt32(db.Value("SELECT [AssignedToID] FROM [Assignment] WHERE [ID] = 2")));
            Assert.Equal(2L, db.Value("SELECT COUNT(*) FROM [Assignment]"));
        }

        [Fact]
        public void AProjectsAssignmentsComeInStatusOrderWithClosedOnlyWhenAsked()
        {
            // Each status gets its own work name so that no two rows are duplicates of one
            // another.
            foreach (string status in new[] { "Closed", "Demand", "Paused", "Controller Approved", "Employee Completed", "Pending", "In Progress" })
                assignment(status, workName: status);
            // The row added to this other project must appear in neither listing, not even in the
            // -1 call.
            int other = WorkRows.Project(db, "Other company's", 2);
            WorkRows.Assignment(db, other, department, null, "Elsewhere", anna, boss, null, "Pending");
            // The expected order for the open statuses. Paused is in neither expected list.
            string[] open = { "In Progress", "Pending", "Employee Completed", "Controller Approved", "Demand" };

            // With this setting off, Closed rows are left out. With it on, they come last.
            Properties.Settings.Default.cboxShowCompletedProjects = false;
            Assert.Equal(open, repoAssignment.GetAssignments(project).Select(a => a.Status));
            Assert.Equal(open, repoAssignment.GetAssignments(-1).Select(a => a.Status));
            Properties.Settings.Default.cboxShowCompletedProjects = true;
            Assert.Equal(open.Concat(new[] { "Closed" }), repoAssignment.GetAssignments(project).Select(a => a.Status));
        }

        [Fact]
        public void AnAssignmentWithNoDepartmentIsListedFirstAmongItsPeers()
        {
            int withDepartment = assignment("Pending");
            // Department id 0 and no work. The row is inserted later yet is expected first.
            int withoutDepartment = WorkRows.Assignment(db, project, 0, null, "From a meeting", anna, boss, null, "Pending");
            Assert.Equal(new[] { withoutDepartment, withDepartment }, repoAssignment.GetAssignments(project).Select(a => a.ID));
        }

        [Fact]
        public void TheSortsOrderByTheirOwnKey()
        {
            int zed = WorkRows.User(db, "Zed");
            int[] projects = { WorkRows.Project(db, "P2"), WorkRows.Project(db, "P1") };
            int[] departments = { WorkRows.Named(db, "Department", "Dz"), WorkRows.Named(db, "Department", "Da") };
            // Every key puts the second assignment first.
            int a = WorkRows.Assignment(db, projects[0], departments[0], null, "w2", zed, zed, anna, "Pending", 2, new DateTime(2026, 3, 1));
            // Key by key, b sorts first: assigned by anna rather than zed, no deadline, assignee
            // anna rather than zed, no controller, department Da, work w1, project P1 and priority
            // 1.
            int b = WorkRows.Assignment(db, projects[1], departments[1], null, "w1", anna, anna, null, "Pending", 1, null);
            Func<int, List<Assignment>>[] sorts = { repoAssignment.GetOrderAssignmentsAssignedBy, repoAssignment.GetOrderAssignmentsByDateTime,
                repoAssignment.GetOrderAssignmentsAssignedTo, repoAssignment.GetOrderAssignmentsControllerId, repoAssignment.GetOrderAssignmentsByDepartment,
                repoAssignment.GetOrderAssignmentsByWork, repoAssignment.GetOrderAssignmentsByProject, repoAssignment.GetOrderAssignmentsByPriority };

            // With -1 each sort lists both projects. With a project id, as in the last assert,
            // only that project's rows are returned.
            foreach (var sort in sorts)
                Assert.Equal(new[] { b, a }, sort(-1).Select(r => r.ID));
            Assert.Equal(new[] { a }, repoAssignment.GetOrderAssignmentsByWork(projects[0]).Select(r => r.ID));
        }

        [Fact]
        public void UpdatingABatchStampsTheStatusAndSkipsAMoveOntoAnExistingAssignment()
        {
            int mine = assignment("Pending");
            assignment("Pending", to: boss);
            var closing = data(anna, "Closed");
            closing.ID = mine;
            closing.Deadline = new DateTime(2026, 5, 1);

            // The tuple is (BadProcessedRecs, BadConcatenatedProcesses, ProcessedRecsCount), as
            // the later asserts name them: one record is processed and none is rejected.
            Assert.Equal((0, "", 1), repoAssignment.updateRecs(new List<csAssignment> { closing }));
            Assert.Equal("Closed", column("Status", mine));
            // A change to Closed stamps CloseDate but leaves ProgressStartDate empty.
            Assert.NotEqual(DBNull.Value, column("CloseDate", mine));
            Assert.Equal(DBNull.Value, column("ProgressStartDate", mine));
            // Saving it again with only a new priority keeps its CloseDate.
            db.Value("UPDATE [Assignment] SET [CloseDate] = @p0 WHERE [ID] = @p1", new DateTime(2026, 5, 2), mine);
            closing.Priority = 3;
            repoAssignment.updateRecs(new List<csAssignment> { closing });
            // SQLite returns integers as long, hence 3L.
            Assert.Equal((new DateTime(2026, 5, 2), 3L), (column("CloseDate", mine), column("Priority", mine)));

            var moving = data(boss, "In Progress");
            moving.ID = mine;
            // Moving mine to boss collides with boss's existing row for the same work, so the
            // record is skipped and counted as bad. The message gives project, work and current
            // assignee, then a separator line, and AssignedToID keeps anna.
            var result = repoAssignment.updateRecs(new List<csAssignment> { moving });
            Assert.Equal((1, 0), (result.BadProcessedRecs, result.ProcessedRecsCount));
            Assert.Equal("Project: Yacht 1\nWork: Frame\nAlready Assigned To: Boss\n---------------------------------------\n", result.BadConcatenatedProcesses);
            Assert.Equal(anna, Convert.ToInt32(column("AssignedToID", mine)));
        }

        [Fact]
        public void UpdatingAMissingAssignmentIsCountedAndShown()
        {
            var missing = data(WorkRows.User(db, "Nobody"));
            missing.ID = 99;
            // No row has ID 99. The call still returns no bad record and a count of 1, and the
            // dialog names the id.
            var seen = Dialogs.Answer("OK", () => Assert.Equal((0, "", 1), repoAssignment.updateRecs(new List<csAssignment> { missing })));
            Assert.Contains("FAILED TO FIND ASSIGNMENT WITH RECORD ID 99! IT MIGHT BE DELETED FROM THE DATABASE!", seen);

            // Also when another assignment matches its assignee and work.
            assignment("Pending");
            // Now an anna row exists on the same work, yet the result and the message are the same
            // as before.
            missing.AssignedToID = anna;
            seen = Dialogs.Answer("OK", () => Assert.Equal((0, "", 1), repoAssignment.updateRecs(new List<csAssignment> { missing })));
            Assert.Contains("FAILED TO FIND ASSIGNMENT WITH RECORD ID 99! IT MIGHT BE DELETED FROM THE DATABASE!", seen);
        }

        [Fact]
        public void DeletingAssignmentsTakesTheirMessagesAlong()
        {
            int gone = assignment("Pending"), kept = assignment("Pending", to: boss);
            WorkRows.Message(db, gone, boss, "hi");
            WorkRows.Message(db, kept, anna, "hello");

            // The unknown id 99 is passed along with a real one. Only the gone row and its message
            // are removed.
            repoAssignment.deleteRecords(new List<int> { gone, 99 });

            // group_concat returns text, so the remaining id is compared as a string.
            Assert.Equal(kept.ToString(), db.Value("SELECT group_concat([ID]) FROM [Assignment]"));
            Assert.Equal("hello", db.Value("SELECT group_concat([Text]) FROM [AssignmentMessage]"));
        }

        [Fact]
        public void ClearingDeadlinesKeepsTheStatus()
        {
            int id = WorkRows.Assignment(db, project, department, work, "Frame", anna, boss, null, "In Progress", 1, new DateTime(2026, 5, 1));
            // Only Deadline is cleared. The status set on insert stays.
            repoAssignment.clearDeadlines(new List<int> { id });
            Assert.Equal(DBNull.Value, column("Deadline", id));
            Assert.Equal("In Progress", column("Status", id));
        }

        [Fact]
        public void SettingAStatusStampsOnlyCompletionAndApproval()
        {
            int id = assignment("Pending");
            repoAssignment.setStatus(id, "Closed");
            // Unlike updateRecs, setStatus to Closed leaves CloseDate empty.
            Assert.Equal(DBNull.Value, column("CloseDate", id));
            repoAssignment.setStatus(id, "Employee Completed");
            Assert.Equal("Employee Completed", column("Status", id));
            Assert.NotEqual(DBNull.Value, column("EmployeeCompleteDate", id));
            // For an id with no row, setStatus throws NullReferenceException, and the test pins
            // that.
            Assert.Throws<NullReferenceException>(() => repoAssignment.setStatus(99, "Closed"));
        }

        [Fact]
        public void TheUsersListsCarryTheNamesAndTheLastMessage()
        {
            int mine = assignment("In Progress", controller: boss);
            assignment("Demand");
            int issued = WorkRows.Assignment(db, project, department, null, "Deck", boss, anna, null, "Pending");
            WorkRows.Message(db, mine, boss, "first");
            int last = WorkRows.Message(db, mine, anna, "second");

            // The result holds three lists: the user's own assignments, the ones they control, and
            // the ones they assigned to others.
            var lists = repoAssignment.getUserAssignments(anna);

            // The Demand row for anna is not listed. LastMessageID points at the later of the two
            // messages.
            csAssignment own = Assert.Single(lists.myAssignments);
            Assert.Equal((mine, "Anna", "Boss", "Boss", "Yacht 1", "Design", last), (own.ID, own.AssignedToName, own.ControllerName, own.AssignedByName, own.ProjectName, own.DepartmentName, own.LastMessageID));
            Assert.Empty(lists.myControlRequests);
            Assert.Equal(new[] { issued }, lists.myAssignedAssignments.Select(a => a.ID));
            // With no messages LastMessageID is -1, and with no controller ControllerName is empty
            // rather than null.
            Assert.Equal(-1, lists.myAssignedAssignments[0].LastMessageID);
            Assert.Equal("", lists.myAssignedAssignments[0].ControllerName);
        }

        [Fact]
        public void MessagesComeInOrderMarkedForTheirOwner()
        {
            int id = assignment("Pending");
            repoAssignmentMessage.Create(new csMessage { AssignmentID = id, OwnerID = anna, OwnerStatus = "Responsible", Text = "question" });
            repoAssignmentMessage.Create(new csMessage { AssignmentID = id, OwnerID = boss, OwnerStatus = "Controller", Text = "answer" });

            // AtOwnersPage is true for messages whose owner is the user passed in.
            var messages = repoAssignmentMessage.GetMessages(id, anna);

            Assert.Equal(new[] { (true, "Anna", "Responsible", "question"), (false, "Boss", "Controller", "answer") },
                messages.Select(m => (m.AtOwnersPage, m.OwnerName, m.OwnerStatus, m.Text)));
            // Record ids grow in creation order, and Create stamps the date with today.
            Assert.True(messages[0].RecID < messages[1].RecID);
            Assert.Equal(DateTime.Today, messages[0].Date.Date);
        }

        [Fact]
        public void MessagesByOthersLeadToTheirAssignments()
        {
            int id = assignment("Pending");
            int first = WorkRows.Message(db, id, boss, "a", "Controller");
            WorkRows.Message(db, id, anna, "b");
            int third = WorkRows.Message(db, id, boss, "c", "Controller");

            // Returns, in order, the ids of messages written by users other than the one passed
            // in. An unknown assignment yields an empty list.
            Assert.Equal(new[] { first, third }, repoAssignmentMessage.GetMessagesExceptYou(id, anna));
            Assert.Empty(repoAssignmentMessage.GetMessagesExceptYou(99, anna));
            // Each message id maps to its assignment id, work id, project name, work name and the
            // owner status of the message.
            Assert.Equal(new[] { (third, id, (int?)work, "Yacht 1", "Frame", "Controller") },
                repoAssignmentMessage.GetAssignmentsFromRecIds(new List<int> { third }));
        }

        [Fact]
        public void CopyingAListPutsTabSeparatedRowsOnTheClipboard()
        {
            using (var list = new ListView())
            {
                list.Items.Add(new ListViewItem(new[] { "Frame", "8" }));
                list.Items.Add(new ListViewItem(new[] { "Deck", "4" }));
                // Each cell is followed by a tab and each row by a newline, hence the trailing tab
                // before every newline in the clipboard text.
                var seen = Dialogs.Answer("OK", () => csStringHandler.CopyListView(list));
                Assert.Contains("Table copied!", seen);
            }
            Assert.Equal("Frame\t8\t" + Environment.NewLine + "Deck\t4\t" + Environment.NewLine, Clipboard.GetText());
        }

        [Fact]
        public void SplittingInPartsLeavesAShorterLastPart()
        {
            // Splits into chunks of the given size. An empty string yields no chunks at all.
            Assert.Equal(new[] { "ab", "cd", "e" }, "abcde".SplitInParts(2));
            Assert.Empty("".SplitInParts(2));
            var parts = "abc".SplitInParts(0);
            // A size of 0 throws only when the result is enumerated, not when SplitInParts is
            // called.
            Assert.Throws<ArgumentException>(() => parts.ToList());
        }
    }
}
