/*
 * Tests repoWorkAfford, which reads and updates hour entries, and the static
 * ReportWorkAffordCache. Each entry is a WorkAfford row that ties together a work, a project, a
 * person, a date, hours and a TL/DM status. The constructor seeds one project with a Hull folder,
 * a Steel discipline and a Frame work estimated at 2, plus Anna under the team leader Boss. It
 * makes Boss the current user through Settings.Default with no role, so tests that depend on a
 * role set userStatus themselves. Most assertions compare hours in order to show which entries a
 * query keeps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Logic;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class WorkAffordTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// IDs returned by the WorkRows helpers in the constructor, fresh for each test because
        /// xUnit builds a new instance per test.
        /// </summary>
        private readonly int anna, boss, project, hull, steel, work;
        private static readonly DateTime day1 = new DateTime(2026, 1, 1);

        public WorkAffordTests()
        {
            anna = WorkRows.User(db, "Anna");
            boss = WorkRows.User(db, "Boss", "TeamLeader");
            project = WorkRows.Project(db, "Yacht 1");
            hull = WorkRows.Named(db, "Folder", "Hull");
            steel = WorkRows.Named(db, "Discipline", "Steel");
            work = WorkRows.Work(db, project, hull, steel, "Frame", 2);
            // Puts Anna under Boss; the queries about a user's children rely on this link.
            WorkRows.Hierarchy(db, boss, anna);
            Settings.Default.userId = boss;
            // An empty status means no role.
            Settings.Default.userStatus = "";
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Day 1 is day1, so entry(3, …) is dated 3 January 2026. Person and work default to Anna
        /// and Frame, and the new entry's ID is returned.
        /// </summary>
        private int entry(int day, double hours, string status, int? person = null, int? onWork = null)
        {
            return WorkRows.Afford(db, onWork ?? work, project, person ?? anna, day1.AddDays(day - 1), hours, status);
        }

        [Fact]
        public void ApprovingStartsThePendingAssignmentAndMovesTheApproversDateOnlyForward()
        {
            int assignment = WorkRows.Assignment(db, project, 1, work, "Frame", anna, boss, null, "Pending");
            int id = entry(1, 8, "TLPending");
            // Boss's last approval date, read again after each call.
            Func<object> approved = () => db.Value("SELECT [MostRecentApproveDate] FROM [MasterApproveDate] WHERE [MasterUserID] = @p0", boss);

            // Approving starts the Pending assignment on the same work and records day 6 as Boss's
            // approval date.
            repoWorkAfford.ApproveWorkAfford(id, boss, day1.AddDays(5), "TLApproved");
            Assert.Equal(("In Progress", "TLApproved"), (db.Column("Assignment", "Status", assignment), db.Column("WorkAfford", "Status", id)));
            Assert.NotEqual(DBNull.Value, db.Column("Assignment", "ProgressStartDate", assignment));
            Assert.Equal(day1.AddDays(5), approved());

            // An earlier date still updates the status but leaves the recorded date at day 6.
            repoWorkAfford.ApproveWorkAfford(id, boss, day1, "DMApproved");
            Assert.Equal(("DMApproved", day1.AddDays(5)), (db.Column("WorkAfford", "Status", id), approved()));
            // An unknown entry ID changes nothing, even with a later date.
            repoWorkAfford.ApproveWorkAfford(99, boss, day1.AddDays(9), "DMRejected");
            Assert.Equal(day1.AddDays(5), approved());
        }

        [Fact]
        public void AProjectsEntriesAndGridRowsLeaveRejectedOnesOut()
        {
            entry(1, 8, "TLApproved");
            entry(2, 4, "DMRejected");
            entry(3, 1, null);
            entry(9, 16, "TLPending");

            // Only the DMRejected 4 hours are left out; an entry with a null status is kept.
            Assert.Equal(new[] { 8.0, 1, 16 }, repoWorkAfford.GetAffordsByProject(project).Select(a => a.Hours));
            csAppConfig.companyDayWorkHour = 3;
            // The 16 hours on day 9 fall after day 5, and the rejected 4 hours do not count.
            // Actual is therefore (8 + 1) / 3 = 3 days on a 3-hour working day.
            var row = Assert.Single(repoWorkAfford.GetAllWorksForGrid(project, day1.AddDays(4)));
            Assert.Equal(("Frame", "Hull", "Steel", 2.0, 3.0), (row.Name, row.Phase, row.Discipline, row.Estimated, row.Actual));
        }

        [Fact]
        public void ProgressIsPlannedByTheCalendarAndActualByTheHoursPerFolderAndDiscipline()
        {
            db.Value("UPDATE [Work] SET [Completed] = 1 WHERE [ID] = @p0", work);
            // Deck runs 10 calendar days from day 1 with estimate 10, so Hull/Steel totals 2 + 10
            // = 12.
            int running = WorkRows.Work(db, project, hull, steel, "Deck", 10, start: day1, end: day1.AddDays(9));
            // A zero-estimate work in its own folder, which yields no progress row.
            WorkRows.Work(db, project, WorkRows.Named(db, "Folder", "Deck"), steel, "Nothing planned", 0);
            entry(2, 18, "TLApproved", onWork: running);
            entry(3, 9, "TLRejected", onWork: running);
            entry(4, 9, "TLApproved", onWork: running);

            var progress = Assert.Single(repoWorkAfford.GetAllProgress(project, day1.AddDays(2), false));

            // Planned 5 fits Frame's full 2 as completed plus 3 of Deck's 10 days by day 3. The
            // rejected 9 hours and the day-4 entry after the date stay out of actual.
            Assert.Equal(("Hull", "Steel", 5 / 12.0, 4 / 12.0), (progress.Folder, progress.Discipline, progress.PlannedRatio, progress.ActualRatio));
            Assert.Equal((5 / 12.0, 4 / 12.0), repoWorkAfford.GetDisciplineProgress(project, "Hull", "Steel", day1.AddDays(2), false));
            // A zero estimate gives (0, 0).
            Assert.Equal((0.0, 0.0), repoWorkAfford.GetDisciplineProgress(project, "Deck", "Steel", day1.AddDays(2), false));
        }

        [Fact]
        public void TheEntriesOfAProjectAreGroupedByWorkUpToTheStartOfTheDay()
        {
            int deck = WorkRows.Work(db, project, hull, steel, "Deck");
            entry(1, 8, "DMRejected");
            entry(2, 4, null, onWork: deck);
            // Moves the Deck entry to noon on day 2.
            db.Value("UPDATE [WorkAfford] SET [Date] = @p0 WHERE [Hours] = 4", day1.AddDays(1).AddHours(12));

            // The query is made at 18:00 on day 2, yet the Deck entry from noon that day is left
            // out. The earlier Frame entry is kept even though it is rejected.
            var byWork = repoWorkAfford.GetWorkAffordDictionary(project, day1.AddDays(1).AddHours(18));

            csWorkAfford only = Assert.Single(Assert.Single(byWork).Value);
            Assert.Equal((work, "Yacht 1", "Anna", "Frame", "detail", "DMRejected", 8.0), (only.WorkID, only.ProjectName, only.PersonName, only.WorkName, only.Details, only.Status, only.Hours));
        }

        [Fact]
        public void ApprovedEntriesBetweenDatesAreTheUsersAndTheirChildrensOrAllOfAProjectForAnAdministrator()
        {
            // Carl has no link to Boss.
            int carl = WorkRows.User(db, "Carl");
            entry(2, 1, "TLApproved");
            entry(3, 2, "DMApproved", boss);
            entry(3, 4, "TLPending");
            entry(3, 8, "DMApproved", carl);
            entry(4, 16, "TLApproved");

            // Boss sees Anna's approved hour and his own DMApproved 2. The pending entry, Carl's
            // entry and the day-4 entry are left out.
            Assert.Equal(new[] { 1.0, 2 }, repoWorkAfford.getObjectsBetweenDates(day1, day1.AddDays(2)).Select(a => a.Hours));
            Assert.Equal(new[] { 1.0, 2 }, repoWorkAfford.getObjectsBetweenDates(day1, day1.AddDays(2), project).Select(a => a.Hours));
            Settings.Default.userStatus = "Administrator";
            // Read after the role change; the field checks below use it.
            csWorkAfford first = repoWorkAfford.getObjectsBetweenDates(day1, day1.AddDays(2), project)[0];
            // As Administrator with a project, every approved entry of the project in the range
            // counts, Carl's 8 included.
            Assert.Equal(new[] { 1.0, 2, 8 }, repoWorkAfford.getObjectsBetweenDates(day1, day1.AddDays(2), project).Select(a => a.Hours));
            Assert.Equal(("Yacht 1", "Anna", "Hull", "Frame", "Steel", false), (first.ProjectName, first.PersonName, first.FolderName, first.WorkName, first.DisciplineName, first.isRevision));
        }

        [Fact]
        public void EntryRowsBetweenDatesAreThoseOfTheChildrenAtTheStageTheRoleApproves()
        {
            entry(1, 1, "TLApproved");
            entry(2, 2, "DMApproved");
            entry(2, 4, "TLApproved", boss);
            entry(3, 8, "TLApproved");

            Settings.Default.userStatus = "TeamLeader";
            // A team leader gets only the children's TLApproved entries. Boss's own 4 hours are
            // left out, and the DMApproved 2 is not at this stage.
            Assert.Equal(new[] { 1.0 }, repoWorkAfford.getRecordsBetweenDates(day1, day1.AddDays(2)).Select(a => a.Hours));
            Assert.Equal(new[] { 1.0 }, repoWorkAfford.getRecordsBetweenDates(day1, day1.AddDays(2), project).Select(a => a.Hours));
            Settings.Default.userStatus = "DesignManager";
            // A design manager gets the DMApproved entry instead.
            Assert.Equal(new[] { 2.0 }, repoWorkAfford.getRecordsBetweenDates(day1, day1.AddDays(2)).Select(a => a.Hours));
            csAppConfig.CompanyID = 13;
            // With CompanyID 13, the same call returns both the TLApproved and the DMApproved
            // entry.
            Assert.Equal(new[] { 1.0, 2 }, repoWorkAfford.getRecordsBetweenDates(day1, day1.AddDays(2)).Select(a => a.Hours));
        }

        [Fact]
        public void RejectedPendingAndAUsersEntriesAreFound()
        {
            // Carl is a Specialist; his status decides which pending stage is picked for him
            // below.
            int carl = WorkRows.User(db, "Carl", "Specialist");
            entry(1, 1, "TLRejected");
            entry(2, 2, "DMRejected");
            entry(3, 4, "TLPending");
            entry(4, 8, "DMPending", carl);
            entry(5, 16, "TLPending", carl);

            // Only the DMRejected entry's date is returned, not the TLRejected one.
            Assert.Equal(new[] { day1.AddDays(1) }, repoWorkAfford.getRejectUserAffords(anna));
            // Both rejected stages count here.
            Assert.Equal(new[] { 1.0, 2 }, repoWorkAfford.getRejectedAffords(anna).Select(a => a.Hours));
            var children = new List<csRelation> { new csRelation { ChildID = anna, ChildStatus = "Engineer" }, new csRelation { ChildID = carl, ChildStatus = "Specialist" } };
            // Engineer Anna's TLPending 4 and Specialist Carl's DMPending 8 are found; Carl's
            // TLPending 16 is not.
            Assert.Equal(new[] { 4.0, 8 }, repoWorkAfford.getPendingAffords(children).Select(a => a.Hours));
            Assert.Equal(new[] { 1.0, 2 }, repoWorkAfford.getUserAffords(anna, day1, day1.AddDays(2)).Select(a => a.Hours));
        }

        [Fact]
        public void StatusesAndTheRejectReasonAreStored()
        {
            int first = entry(1, 1, "TLPending"), second = entry(2, 2, "TLPending");
            // ID 99 does not exist and is passed over without error.
            repoWorkAfford.setStatusOfRecs(new List<int> { first, second, 99 }, "TLRejected");
            repoWorkAfford.setDashboardRejectReason("Wrong work", second);
            Assert.Equal(("TLRejected", "TLRejected", "Wrong work"), (db.Column("WorkAfford", "Status", first), db.Column("WorkAfford", "Status", second), db.Column("WorkAfford", "RejectDetail", second)));
        }

        [Fact]
        public void EntriesStartOnlyPendingAssignments()
        {
            int deck = WorkRows.Work(db, project, hull, steel, "Deck");
            int pending = WorkRows.Assignment(db, project, 1, work, "Frame", anna, boss, null, "Pending");
            int started = WorkRows.Assignment(db, project, 1, deck, "Deck", anna, boss, null, "Employee Completed");
            int byDeck = entry(1, 1, "TLPending", onWork: deck);

            // An entry on Deck leaves its Employee Completed assignment untouched, with its start
            // date still null.
            repoWorkAfford.setAssignmentStatusByWorkAfford(new List<int> { byDeck });
            Assert.Equal(("Employee Completed", DBNull.Value), (db.Column("Assignment", "Status", started), db.Column("Assignment", "ProgressStartDate", started)));
            repoWorkAfford.setAssignmentStatusByWorkAfford(work, anna);
            // The work-and-person overload starts Anna's Pending assignment on Frame.
            Assert.Equal("In Progress", db.Column("Assignment", "Status", pending));
        }

        [Fact]
        public void ApprovedHoursOfAWorkAndThisWeeksTotal()
        {
            int deck = WorkRows.Work(db, project, hull, steel, "Deck");
            // 5 January 2026 is a Monday.
            DateTime monday = new DateTime(2026, 1, 5);
            // Entries on Frame at Monday's first and last instants, on the Sunday before and on
            // the next Monday, plus a rejected one and a pending one midweek.
            foreach (var (when, hours, status) in new[] { (monday, 1.0, "TLApproved"), (monday.AddDays(7).AddTicks(-1), 2, "DMApproved"), (monday.AddDays(-1), 4, "TLApproved"),
                (monday.AddDays(7), 8, null), (monday.AddDays(2), 16, "DMRejected"), (monday.AddDays(3), 32, "TLPending") })
                WorkRows.Afford(db, work, project, anna, when, hours, status);
            entry(1, 64, "TLApproved", onWork: deck);

            // Approved hours of Frame regardless of week come to 1 + 2 + 4 = 7. The null, rejected
            // and pending entries and Deck's 64 stay out.
            Assert.Equal(7, repoWorkAfford.GetTotalApprovedHoursByWorkId(work));
            Assert.Equal(new[] { 64.0 }, repoWorkAfford.getAllWorkAffords(project, new List<int> { deck }).Select(a => a.Hours));
            // Wednesday's week runs from Monday to the tick before the next Monday, giving 1 + 2 +
            // 32 = 35. The pending entry counts; the rejected 16, Sunday's 4 and next Monday's 8
            // do not.
            Assert.Equal(35, repoWorkAfford.getThisWeekTotal(anna, monday.AddDays(2)));
            // Boss has no entries, so the total is 0.
            Assert.Equal(0, repoWorkAfford.getThisWeekTotal(boss, monday));
        }

        [Fact]
        public void TheEntryCacheKeepsTheFirstListPerWorkAndDropsAnEmptiedProject()
        {
            var first = new List<WorkAfford> { new WorkAfford { Date = day1.AddDays(3) }, new WorkAfford { Date = day1.AddDays(1) } };
            // The cache is static, so it is emptied first.
            ReportWorkAffordCache.ClearReportWorkAffordCache();
            ReportWorkAffordCache.AddToReportWorkAffordCache(1, 10, first);
            // A second add for project 1, work 10 keeps the first list, as the Same check shows.
            ReportWorkAffordCache.AddToReportWorkAffordCache(1, 10, new List<WorkAfford>());
            ReportWorkAffordCache.AddToReportWorkAffordCache(1, 11, new List<WorkAfford> { new WorkAfford { Date = day1.AddDays(2) } });

            Assert.Same(first, ReportWorkAffordCache.GetFromReportWorkAffordCache(1, 10));
            // The oldest date across the project's works is day 2, from work 10's list.
            Assert.Equal(day1.AddDays(1), ReportWorkAffordCache.GetOldestWorkDate(1));
            ReportWorkAffordCache.RemoveFromReportWorkAffordCache(1, 10);
            // With work 10 gone, work 11's day 3 is the oldest.
            Assert.Equal(day1.AddDays(2), ReportWorkAffordCache.GetOldestWorkDate(1));
            ReportWorkAffordCache.RemoveFromReportWorkAffordCache(1, 11);
            // Removing the last work drops project 1's key, after which there is no oldest date.
            Assert.False(ReportWorkAffordCache._reportWorkAffordCache.ContainsKey(1));
            Assert.Null(ReportWorkAffordCache.GetOldestWorkDate(1));
        }
    }
}
