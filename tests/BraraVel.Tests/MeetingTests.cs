/*
 * Tests the meeting and meeting-note methods of repoMeetings against a fresh database per test.
 * The constructor seeds projects Alpha and Beta of company 1, meetings Kickoff and Review under
 * Alpha, and the user Ana. The helpers insert rows with raw SQL and read them back through a new
 * scheduleClientEntities ordered by ID. The tests check company filtering and ordering, and
 * duplicate notes by text and type. They also check that notes with a responsible create Pending
 * assignments, with the name matched to a company user regardless of case. Finally they cover
 * batch counts, reasons, cascading deletes, and the -1 result of a batch that fails as a whole.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Logic.Enums;
using BraraVel.Properties;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class MeetingTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own database and seed
        /// rows, and Dispose releases them afterwards.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// Row IDs returned by the seed inserts, so assertions never depend on identity values.
        /// </summary>
        private readonly int alpha, beta, kickoff, review, ana;
        /// <summary>
        /// Midnight of a day; the tests use it both as a meeting date and as the expected,
        /// time-free due date of notes and assignments.
        /// </summary>
        private readonly DateTime day = new DateTime(2026, 3, 2);

        public MeetingTests()
        {
            alpha = Add("INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Alpha', 1, 0)");
            beta = Add("INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Beta', 1, 0)");
            kickoff = Meeting(alpha, "Kickoff", day);
            // Review is dated a week before Kickoff, which fixes the order of Alpha's meetings
            // when they are listed.
            review = Meeting(alpha, "Review", day.AddDays(-7));
            ana = Add("INSERT INTO [User] ([Name], [Status], [CompanyID]) VALUES ('Ana', 'Engineer', 1)");
            // The current user ID; it appears as AssignedByID on assignments created from notes,
            // with 5 expected in the single-note test.
            Settings.Default.userId = 5;
        }

        public void Dispose() { db.Dispose(); }

        private int Add(string sql, params object[] values)
        {
            // The values fill @p0, @p1 and so on in order, as the SQL strings show, and the call
            // returns the new row's ID.
            return db.Insert("scheduleClient", sql, values);
        }

        private int Meeting(int project, string name, DateTime date)
        {
            return Add("INSERT INTO [Meeting] ([Name], [Date], [ProjectID]) VALUES (@p0, @p1, @p2)", name, date, project);
        }

        /// <summary>
        /// Responsible defaults to an empty string; one test passes null explicitly to store a
        /// NULL.
        /// </summary>
        private int Note(int meeting, string text, string type, string responsible = "")
        {
            return Add("INSERT INTO [MeetingNote] ([MeetingID], [Text], [Type], [Responsible]) VALUES (@p0, @p1, @p2, @p3)", meeting, text, type, responsible);
        }

        private void Assignment(string text, DateTime deadline)
        {
            // Seeds an InProgress assignment to Ana in Alpha, using @p2 both as Deadline and
            // CreateDate. Tests use it as an existing assignment that a new action note with the
            // same text must not duplicate, or that an edit must leave alone.
            db.Execute("scheduleClient", "INSERT INTO [Assignment] ([AssignedToID], [Priority], [WorkName], [Deadline], [ProjectID], [AssignedByID], [Status], [DepartmentID], [CreateDate]) VALUES (@p0, 0, @p1, @p2, @p3, 1, 'InProgress', 0, @p2)", ana, text, deadline, alpha);
        }

        private List<Assignment> Assignments()
        {
            // A fresh context per read, so the rows come from the database as the repository left
            // them, not from entities tracked earlier.
            using (var x = new scheduleClientEntities())
                return x.Assignment.OrderBy(a => a.ID).ToList();
        }

        private List<MeetingNote> Notes()
        {
            using (var x = new scheduleClientEntities())
                return x.MeetingNote.OrderBy(n => n.ID).ToList();
        }

        [Fact]
        public void MeetingsOfProjectsAndNotesOfAMeetingAreListed()
        {
            // The project 'Aaron' belongs to company 2. Its meeting is filtered out of every
            // listing below, even when its ID is asked for.
            int other = Add("INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Aaron', 2, 0)");
            int foreign = Meeting(other, "Foreign", day);
            int betaMeeting = Meeting(beta, "Survey", day.AddDays(-30));
            Note(kickoff, "Order steel", "Info");
            Note(kickoff, "Check drawings", "Info");

            Assert.Equal(2, repoMeetings.getMeetingByProjectId(alpha).Count);
            Assert.Empty(repoMeetings.getMeetingByProjectId(other));
            // The IDs are passed as Beta, other, Alpha. The result still puts Alpha's meetings
            // first, oldest first (Review at day-7, then Kickoff), then Beta's Survey at day-30.
            Assert.Equal(new[] { review, kickoff, betaMeeting }, repoMeetings.getMeetingsByProjectIds(new List<int> { beta, other, alpha }).Select(m => m.ID));
            // The notes come back sorted by text, "Check drawings" before "Order steel", although
            // they were inserted in the opposite order.
            Assert.Equal(new[] { "Check drawings", "Order steel" }, repoMeetings.getMeetingNotesByMeetingId(kickoff).Select(n => n.Text));
            Assert.Empty(repoMeetings.getMeetingNotesByMeetingId(foreign));
        }

        [Fact]
        public void ANoteIsCreatedOnceInAProject()
        {
            int betaMeeting = Meeting(beta, "Survey", day);
            // Duplicates are checked within a project by text and type. The same text and type
            // under Review, another Alpha meeting, is rejected, while another type or another
            // project is accepted, which leaves three notes.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoMeetings.createMeetingNote("Order steel", "Info", kickoff, day, alpha));
            Assert.Equal(csEnum.DatabaseRecordCreateResult.AlreadyExist, repoMeetings.createMeetingNote("Order steel", "Info", review, day, alpha));
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoMeetings.createMeetingNote("Order steel", "Decision", review, day, alpha));
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoMeetings.createMeetingNote("Order steel", "Info", betaMeeting, day, beta));
            Assert.Equal(3, Notes().Count);
        }

        [Fact]
        public void ANoteWithAResponsibleAlsoMakesAPendingAssignment()
        {
            // The due time is 15:00, but the stored DueDate and Deadline are expected to equal
            // midnight of the day, so the time part is dropped.
            var due = day.AddHours(15);
            // "ANA" matches the user Ana regardless of case. The note keeps the responsible as
            // given, while the assignment goes to Ana's ID, assigned by user 5, as Pending.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoMeetings.createMeetingNote("Fix hatch", "Action", "ANA", kickoff, due, alpha));
            var note = Assert.Single(Notes());
            Assert.Equal(("ANA", day), (note.Responsible, note.DueDate.Value));
            var assignment = Assert.Single(Assignments());
            Assert.Equal((ana, 5, alpha, "Fix hatch", "Pending", day), (assignment.AssignedToID.Value, assignment.AssignedByID, assignment.ProjectID, assignment.WorkName, assignment.Status, assignment.Deadline.Value));

            // Same text again: the note is a duplicate, another type makes a note but no second assignment.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.AlreadyExist, repoMeetings.createMeetingNote("Fix hatch", "Action", "Ana", review, due, alpha));
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoMeetings.createMeetingNote("Fix hatch", "Decision", "Ana", review, due, alpha));
            Assert.Single(Assignments());
        }

        [Fact]
        public void AListOfNotesIsSavedWithResponsiblesMatchedByName()
        {
            Note(review, "Old", "Info", null);
            // The list overload returns two flags instead of a result code: one for a skipped
            // duplicate and one for an action skipped for lack of a usable responsible.
            var (duplicate, actionWithoutResponsible) = repoMeetings.createMeetingNote(new List<MeetingNote>
            {
                new MeetingNote { MeetingID = kickoff, Text = "Paint", Type = "Action", Responsible = "ANA" },
                new MeetingNote { MeetingID = kickoff, Text = "Memo", Type = "Info", Responsible = "Nobody" },
                new MeetingNote { MeetingID = kickoff, Text = "Weld", Type = "Action", Responsible = "" },
                new MeetingNote { MeetingID = kickoff, Text = "Old", Type = "Info", Responsible = "Nobody" },
            }, alpha);
            // "Old" with type Info already exists under Review, so the copy under Kickoff is
            // skipped.
            Assert.True(duplicate);
            // "Weld" is an Action with an empty responsible, so it is skipped and not saved.
            Assert.True(actionWithoutResponsible);
            // Only Paint and Memo are saved. Paint's "ANA" is stored as the user's own name "Ana",
            // and Memo's unmatched "Nobody" is stored as null, unlike the single-note overload,
            // which keeps the name as given.
            Assert.Equal(new (string, string)[] { ("Old", null), ("Paint", "Ana"), ("Memo", null) }, Notes().Select(n => (n.Text, n.Responsible)));
            Assert.Equal((false, false), repoMeetings.createMeetingNote(new List<MeetingNote> { new MeetingNote { MeetingID = review, Text = "Paint", Type = "Info", Responsible = "" } }, alpha));
        }

        [Fact]
        public void NotesAreInsertedInABatchWithAssignmentsForActions()
        {
            // A note "Old" under Kickoff and an assignment "Paint" to Ana already exist before the
            // batch.
            Note(kickoff, "Old", "Info");
            Assignment("Paint", day);
            var (failed, reasons, saved) = repoMeetings.meetingNotesInsertRecs(new List<MeetingNote>
            {
                new MeetingNote { MeetingID = kickoff, Text = "Old", Type = "Info", Responsible = "" },
                new MeetingNote { MeetingID = kickoff, Text = "Paint", Type = "Action", Responsible = "Ana", DueDate = day },
                new MeetingNote { MeetingID = kickoff, Text = "Weld", Type = "Action", Responsible = "ana", DueDate = day.AddDays(3) },
                new MeetingNote { MeetingID = review, Text = "Old", Type = "Info", Responsible = "" },
            }, alpha);
            // Two fail: Kickoff's "Old" note and the "Paint" assignment. Two are saved: "Weld",
            // and "Old" under Review, which this batch accepts although the single-note create
            // rejects the same text and type in another meeting of the project.
            Assert.Equal((2, 2), (failed, saved));
            // The reason shows the empty responsible as nothing after "Responsible: ".
            Assert.Contains("Meeting Note: \"Old\" (Type: Info, Responsible: ) already exists.", reasons);
            Assert.Contains("Assignment: \"Paint\" (Responsible: Ana) already exists.", reasons);
            // The failed "Paint" leaves no note either, so a note and its assignment are saved
            // together or not at all.
            Assert.Equal(new[] { "Old", "Weld", "Old" }, Notes().Select(n => n.Text));
            var weld = Assignments().Last();
            // The lowercase "ana" still matches. The new assignment is Pending, and its deadline
            // is the note's due date.
            Assert.Equal((ana, "Weld", "Pending", day.AddDays(3)), (weld.AssignedToID.Value, weld.WorkName, weld.Status, weld.Deadline.Value));
            // An empty batch saves nothing and reports no failure with an empty reason text.
            Assert.Equal((0, "", 0), repoMeetings.meetingNotesInsertRecs(new List<MeetingNote>(), alpha));
        }

        [Fact]
        public void NotesAreUpdatedInABatchAndTheirAssignmentsFollow()
        {
            // Paint and Weld are actions for Ana with matching assignments; Memo, Old and Hatch
            // are Info notes.
            int paint = Note(kickoff, "Paint", "Action", "Ana"), weld = Note(kickoff, "Weld", "Action", "Ana");
            int memo = Note(kickoff, "Memo", "Info"), old = Note(kickoff, "Old", "Info"), hatch = Note(kickoff, "Hatch", "Info");
            Assignment("Paint", day);
            Assignment("Weld", day);
            var (failed, reasons, saved) = repoMeetings.meetingNotesUpdateRecs(new List<MeetingNote>
            {
                new MeetingNote { ID = paint, MeetingID = kickoff, Text = "Paint", Type = "Action", Responsible = "Ana", DueDate = day.AddDays(9) },
                new MeetingNote { ID = weld, MeetingID = kickoff, Text = "Weld", Type = "Info", Responsible = "Ana", DueDate = day },
                new MeetingNote { ID = memo, MeetingID = kickoff, Text = "Old", Type = "Info", Responsible = "" },
                new MeetingNote { ID = hatch, MeetingID = kickoff, Text = "Hatch", Type = "Action", Responsible = "ana", DueDate = day.AddDays(1) },
            }, alpha);
            // Only Memo fails, because renaming it to "Old" clashes with the existing Old note;
            // the other three are saved.
            Assert.Equal((1, 3), (failed, saved));
            Assert.Contains("Meeting Note: \"Old\" (Type: Info, Responsible: ) already exists.", reasons);

            var notes = Notes().ToDictionary(n => n.ID);
            // Weld is changed to Info, so its responsible is cleared to an empty string and its
            // due date to null, and its assignment disappears below.
            Assert.Equal(("Info", "", (DateTime?)null), (notes[weld].Type, notes[weld].Responsible, notes[weld].DueDate));
            Assert.Equal("Memo", notes[memo].Text);
            // Paint's assignment keeps its InProgress status but takes the new due date. Hatch,
            // now an Action for "ana", gets a new Pending assignment. Weld's assignment is gone.
            Assert.Equal(new[] { ("Paint", "InProgress", day.AddDays(9)), ("Hatch", "Pending", day.AddDays(1)) },
                         Assignments().Select(a => (a.WorkName, a.Status, a.Deadline.Value)));
        }

        [Fact]
        public void AResponsibleWhoIsNoUserOfTheCompanyGetsNoAssignment()
        {
            // Ola is a user of company 2, so she cannot be matched as a responsible for Alpha.
            Add("INSERT INTO [User] ([Name], [Status], [CompanyID]) VALUES ('Ola', 'Engineer', 2)");
            // The single-note create reports Failed when the responsible matches no user.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Failed, repoMeetings.createMeetingNote("Weld", "Action", "Nobody", kickoff, day, alpha));
            // Paint is skipped as an action without a usable responsible, while Memo with a null
            // responsible is saved, giving (false, true).
            Assert.Equal((false, true), repoMeetings.createMeetingNote(new List<MeetingNote>
            {
                new MeetingNote { MeetingID = kickoff, Text = "Paint", Type = "Action", Responsible = "Ola" },
                new MeetingNote { MeetingID = kickoff, Text = "Memo", Type = "Info", Responsible = null },
            }, alpha));
            var (failed, reasons, saved) = repoMeetings.meetingNotesInsertRecs(new List<MeetingNote>
            {
                new MeetingNote { MeetingID = kickoff, Text = "Hatch", Type = "Action", Responsible = "Nobody", DueDate = day },
                new MeetingNote { MeetingID = kickoff, Text = "Deck", Type = "Action", Responsible = "Ana", DueDate = day },
            }, alpha);
            Assert.Equal((1, 1), (failed, saved));
            Assert.Contains("Responsible: \"Nobody\" of \"Hatch\" is not a user.", reasons);
            int memo = Notes().First(n => n.Text == "Memo").ID;
            // Turning Memo into an Action for Ola fails: one failure and nothing saved, and Memo
            // stays Info.
            var update = repoMeetings.meetingNotesUpdateRecs(new List<MeetingNote> { new MeetingNote { ID = memo, MeetingID = kickoff, Text = "Memo", Type = "Action", Responsible = "Ola" } }, alpha);
            Assert.Equal((1, 0), (update.Item1, update.Item3));
            Assert.Equal(new[] { "Memo", "Deck" }, Notes().Select(n => n.Text));
            Assert.Equal("Info", Notes().First().Type);
            // Only the batch-inserted Deck produced an assignment; every attempt with Nobody or
            // Ola left none.
            Assert.Equal(new[] { (ana, "Deck") }, Assignments().Select(a => (a.AssignedToID.Value, a.WorkName)));
        }

        [Fact]
        public void EditingANoteMovesItsOwnAssignmentAndTouchesNoOther()
        {
            // Bo is a second user of company 1, who takes over the Paint note below.
            int bo = Add("INSERT INTO [User] ([Name], [Status], [CompanyID]) VALUES ('Bo', 'Engineer', 1)");
            int paint = Note(kickoff, "Paint", "Action", "Ana"), memo = Note(kickoff, "Memo", "Info");
            Assignment("Paint", day);
            Assignment("Weld", day);
            // Paint is renamed, given to Bo and moved two days. Memo becomes "Weld" with type
            // Info, the same text as an unrelated seeded assignment.
            var (failed, reasons, saved) = repoMeetings.meetingNotesUpdateRecs(new List<MeetingNote>
            {
                new MeetingNote { ID = paint, MeetingID = kickoff, Text = "Paint hull", Type = "Action", Responsible = "Bo", DueDate = day.AddDays(2) },
                new MeetingNote { ID = memo, MeetingID = kickoff, Text = "Weld", Type = "Info", Responsible = "" },
            }, alpha);
            Assert.Equal((0, 2), (failed, saved));
            // The first assignment now belongs to Bo with the new name and deadline, while the
            // seeded Weld assignment keeps Ana and its deadline.
            Assert.Equal(new[] { (bo, "Paint hull", day.AddDays(2)), (ana, "Weld", day) },
                         Assignments().Select(a => (a.AssignedToID.Value, a.WorkName, a.Deadline.Value)));
        }

        [Fact]
        public void MeetingsAreInsertedUpdatedAndDeletedInBatches()
        {
            // ID -1 is inserted as a new meeting, Kickoff's ID is updated, and the unknown ID 999
            // is counted as missing.
            var (missing, reasons, saved) = repoMeetings.updateMeetingRecords(new List<Meeting>
            {
                new Meeting { ID = -1, Name = "Sea trial", Date = day.AddDays(40), ProjectID = beta },
                new Meeting { ID = kickoff, Name = "Kickoff 2", Date = day, ProjectID = alpha, Note = "moved" },
                new Meeting { ID = 999, Name = "Gone", Date = day, ProjectID = alpha },
            });
            Assert.Equal((1, "", 2), (missing, reasons, saved));
            Assert.Equal("Sea trial", Assert.Single(repoMeetings.getMeetingByProjectId(beta)).Name);
            Assert.Contains(repoMeetings.getMeetingByProjectId(alpha), m => m.Name == "Kickoff 2" && m.Note == "moved");

            int kept = Note(review, "Keep", "Info"), dropped = Note(review, "Drop", "Info");
            Note(kickoff, "Goes with its meeting", "Info");
            // Deleting Kickoff also removes its note, so only Review and its Keep note remain
            // after the single note delete.
            repoMeetings.deleteMeetingRecords(new List<int> { kickoff });
            repoMeetings.deleteMeetingNoteRecords(new List<int> { dropped });
            Assert.Equal(review, Assert.Single(repoMeetings.getMeetingByProjectId(alpha)).ID);
            Assert.Equal(kept, Assert.Single(Notes()).ID);
        }

        [Fact]
        public void AFailedBatchSavesNothingAndReportsMinusOne()
        {
            int note = Note(kickoff, "Paint", "Info");
            // Unlike unknown meeting IDs, an unknown note ID fails the whole update with (-1, "",
            // -1).
            Assert.Equal((-1, "", -1), repoMeetings.meetingNotesUpdateRecs(new List<MeetingNote> { new MeetingNote { ID = 999, MeetingID = kickoff, Text = "New", Type = "Info" } }, alpha));
            // Renaming both tables makes every later repository query fail.
            db.Execute("scheduleClient", "ALTER TABLE [Meeting] RENAME TO [MeetingGone]; ALTER TABLE [MeetingNote] RENAME TO [MeetingNoteGone]");
            Assert.Equal((-1, "", -1), repoMeetings.updateMeetingRecords(new List<Meeting> { new Meeting { ID = -1, Name = "New", ProjectID = alpha } }));
            // The batch insert also reports -1 for both counts, but returns a non-empty message
            // instead of an empty one.
            var (failed, message, saved) = repoMeetings.meetingNotesInsertRecs(new List<MeetingNote> { new MeetingNote { MeetingID = kickoff, Text = "New", Type = "Info" } }, alpha);
            Assert.Equal((-1, -1), (failed, saved));
            Assert.NotEmpty(message);
            // Restoring the names lets the final check read notes again; the single remaining note
            // shows that no failed batch saved anything.
            db.Execute("scheduleClient", "ALTER TABLE [MeetingGone] RENAME TO [Meeting]; ALTER TABLE [MeetingNoteGone] RENAME TO [MeetingNote]");
            Assert.Equal(note, Assert.Single(Notes()).ID);
        }
    }
}
