/*
 * Tests csNotificationHandler.NotificationControl through poll, which captures the toasts written
 * to Console.Out as text. Each test gets a fresh database seeded with Anna and her team leader
 * Boss, one project with works Frame and Deck, assignments where Anna is responsible or
 * controller, and a TLRejected afford. The constructor resets the Settings.Default cache fields,
 * so the first poll counts everything as new. That poll stores a cache string in userAssign and
 * the last message IDs, and later polls compare against them to toast only new items. Monday,
 * reject and evening checks depend on the arguments and the clock.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using BraraVel.Logic.Handlers;
using BraraVel.Properties;
using BraraVel.View;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class NotificationTests : IDisposable
    {
        /// <summary>
        /// The action line that ends every summary toast.
        /// </summary>
        private const string plain = "action=viewConversation;conversationId=9813\n";
        private readonly TestDatabase db = new TestDatabase();
        private readonly int anna, boss, project, department, frame, deck, responsible, controlled;

        public NotificationTests()
        {
            anna = WorkRows.User(db, "Anna");
            boss = WorkRows.User(db, "Boss", "TeamLeader");
            project = WorkRows.Project(db, "Yacht 1");
            department = WorkRows.Named(db, "Department", "Design");
            int hull = WorkRows.Named(db, "Folder", "Hull"), steel = WorkRows.Named(db, "Discipline", "Steel");
            frame = WorkRows.Work(db, project, hull, steel, "Frame");
            deck = WorkRows.Work(db, project, hull, steel, "Deck");
            // Anna is responsible for Frame and for two pending Deck assignments; "controlled" is
            // Boss's assignment with Anna as controller.
            responsible = WorkRows.Assignment(db, project, department, frame, "Frame", anna, boss, null, "In Progress");
            WorkRows.Assignment(db, project, department, deck, "Deck", anna, boss, null, "Pending");
            WorkRows.Assignment(db, project, department, deck, "Deck", anna, boss, null, "Pending");
            controlled = WorkRows.Assignment(db, project, department, deck, "Deck", boss, boss, anna, "Pending");
            // A Closed one Anna controls is left out of every poll's controls.
            WorkRows.Assignment(db, project, department, frame, "Frame", boss, boss, anna, "Closed");
            WorkRows.Afford(db, frame, project, anna, DateTime.Today, 2, "TLRejected");
            Settings.Default.userId = anna;
            Settings.Default.userAssign = "";
            // Zero and a date far in the past, so messages count as new and the Monday and reject
            // checks are due when asked for.
            Settings.Default.lastMessage = Settings.Default.lastControlMsg = 0;
            Settings.Default.PreviousWarnMondayDate = Settings.Default.PreviousRejectWarnDate = new DateTime(2000, 1, 1);
            // True keeps the evening work-entry question out of every test except the one that
            // clears it.
            csAppConfig.workEntryFlag = true;
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Runs the poll and returns the toasts it wrote to standard output.
        /// </summary>
        private string poll(bool monday = false, bool reject = false, Control control = null)
        {
            var output = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(output);
            // The returned Task is waited on synchronously, and the finally block restores
            // Console.Out even when the poll throws.
            try { csNotificationHandler.NotificationControl(monday, reject, false, true, control).Wait(); }
            finally { Console.SetOut(saved); }
            // Line endings are normalized so the expected strings can use \n.
            return output.ToString().Replace(Environment.NewLine, "\n");
        }

        [Fact]
        public void TheFirstRunStoresTheCacheAndShowsTheTotals()
        {
            int message = WorkRows.Message(db, responsible, boss, "hi");
            int controlMessage = WorkRows.Message(db, controlled, boss, "check");
            WorkRows.Message(db, controlled, anna, "mine");

            string toasts = poll();

            // The cache has three '#' sections. The first lists Anna's responsible works joined by
            // '/', with Deck once although it has two assignments. Then comes 1, matching the
            // single rejected afford, and finally the controlled assignment's ID.
            Assert.Equal($"{frame}/{deck}#1#{controlled}", Settings.Default.userAssign);
            Assert.Equal("Assignments\nYou Have 2 New Assignment\n" + plain +
                "Rejections\nYou Have 1 Reject Work\n" + plain +
                "Controls\nYou Are The Controller of 1 Work\n" + plain +
                "Message!\nYou Have New Message\n" + plain +
                "Message!\nYou Have New Control Message\n" + plain, toasts);
            // Anna's own "mine" message is newer but not counted, so the control-message marker
            // stops at Boss's "check".
            Assert.Equal((message, controlMessage), (Settings.Default.lastMessage, Settings.Default.lastControlMsg));
        }

        [Fact]
        public void ALaterRunShowsOnlyWhatIsNew()
        {
            WorkRows.Message(db, responsible, boss, "old");
            poll();
            int rail = WorkRows.Work(db, project, 1, 1, "Rail");
            WorkRows.Assignment(db, project, department, rail, "Rail", anna, boss, null, "Pending");
            WorkRows.Afford(db, deck, project, anna, DateTime.Today, 3, "DMRejected");
            int newControl = WorkRows.Assignment(db, project, department, rail, "Rail", boss, boss, anna, "Pending");
            WorkRows.Message(db, responsible, anna, "my own");
            int message = WorkRows.Message(db, responsible, boss, "new", "Controller");
            int controlMessage = WorkRows.Message(db, newControl, boss, "check", "Responsible");

            string toasts = poll();

            // Later runs use lowercase summaries and add one toast per new assignment and per
            // message. Each message toast carries an openForm line whose ownerStatus is Anna's
            // role in that assignment; her own message gets no toast.
            Assert.Equal("Assignments\nYou have 1 new Assignment\n" + plain +
                "Rejections\nYou have 1 Reject Work\n" + plain +
                "Controls\nYou are the controller of 1 Work\n" + plain +
                "Assignments\nYou have a new assignment:\nProject Name: Yacht 1\nWork Name: Rail\n" + plain +
                "Message!\nYou have a new Message:\nProject Name: Yacht 1\nWork Name: Frame\n" +
                $"action=openForm;assignmentID={responsible};workID={frame};projectName=Yacht 1;workName=Frame;ownerStatus=Responsible\n" +
                "Message!\nYou have a new Message:\nProject Name: Yacht 1\nWork Name: Rail\n" +
                $"action=openForm;assignmentID={newControl};workID={rail};projectName=Yacht 1;workName=Rail;ownerStatus=Controller\n", toasts);
            Assert.Equal((message, controlMessage), (Settings.Default.lastMessage, Settings.Default.lastControlMsg));
            // A third poll with nothing new writes nothing.
            Assert.Equal("", poll());
        }

        [Fact]
        public void AMalformedCacheSectionCountsAllAsNew()
        {
            // The 'x' makes the responsible section unreadable, so both works count as new and
            // each gets its own toast, while the intact reject and control sections stay silent.
            Settings.Default.userAssign = $"{frame}/x#1#{controlled}";
            Assert.Equal("Assignments\nYou have 2 new Assignment\n" + plain +
                "Assignments\nYou have a new assignment:\nProject Name: Yacht 1\nWork Name: Frame\n" + plain +
                "Assignments\nYou have a new assignment:\nProject Name: Yacht 1\nWork Name: Deck\n" + plain, poll());
        }

        [Fact]
        public void TheMondayChecksWarnOfFewHoursAndOfChildrensEntriesWaiting()
        {
            Settings.Default.userAssign = $"{frame}/{deck}#1#{controlled}";
            int carl = WorkRows.User(db, "Carl");
            // Anna is placed above Carl, so Carl's TLPending afford counts as one afford for her
            // to approve.
            WorkRows.Hierarchy(db, anna, carl);
            WorkRows.Afford(db, frame, project, carl, DateTime.Today.AddDays(-5), 8, "TLPending");
            WorkRows.Afford(db, frame, project, anna, DateTime.Today.AddDays(-5).AddHours(12), 10, "TLApproved");

            // Only the 10 hours dated five days back are reported as last week's entry, against a
            // target of 45.
            Assert.Equal("Last Week Controls\nYou have 1 pending work affords to approve!\n\nYou have entered 10 hours of work afford last week, please complete it to 45 hours!\n" +
                plain, poll(monday: true));
            Assert.Equal(DateTime.Today, Settings.Default.PreviousWarnMondayDate.Date);

            db.Value("DELETE FROM [Hiearchy]");
            // This brings last week's entered hours to 10 + 35 = 45.
            WorkRows.Afford(db, frame, project, anna, DateTime.Today.AddDays(-3), 35, "TLApproved");
            Assert.Equal("", poll(monday: true));
        }

        [Fact]
        public void TheRejectCheckShowsTheRejectedCount()
        {
            Settings.Default.userAssign = $"{frame}/{deck}#1#{controlled}";
            Assert.Equal("Rejected Work Affords\nYou have 1 rejected work affords!\n" + plain, poll(reject: true));
            Assert.Equal(DateTime.Today, Settings.Default.PreviousRejectWarnDate.Date);
        }

        [Fact]
        public void AfterTenPastSixTheWorkEntryQuestionShowsTheControlOnYesOnce()
        {
            Settings.Default.userAssign = $"{frame}/{deck}#1#{controlled}";
            csAppConfig.workEntryFlag = false;
            // The question appears only after 18:10, so the expected outcome is computed from the
            // current time.
            bool evening = DateTime.Now > DateTime.Today.AddHours(18).AddMinutes(10);
            using (var control = new Form())
            {
                var seen = Dialogs.Answer("Yes", () => poll(control: control));
                // The expected question text is matched exactly as the handler shows it.
                Assert.Equal(evening, seen.Contains("Gunluk iş bilgisi girmek ister misin?"));
                Assert.Equal(evening, control.Visible);
                Assert.Equal(evening, csAppConfig.workEntryFlag);
                if (evening)
                    Assert.Empty(Dialogs.Answer("Yes", () => poll(control: control)));
            }
        }

        [Fact]
        public void TheMainPanelsTimerRunsThePoll()
        {
            // A short refresh time with refresh switched on lets the panel's timer poll within the
            // loop below. The finally block puts dataRefreshTime back to 60.
            csAppConfig.dataRefreshTime = 1;
            csAppConfig.DataRefreshIsActive = true;
            var output = new StringWriter();
            TextWriter saved = Console.Out;
            Console.SetOut(output);
            try
            {
                using (var panel = new FormMainPanel())
                {
                    panel.Show();
                    var clock = Stopwatch.StartNew();
                    // Pumps Windows messages so the timer can fire, until the reject toast appears
                    // or 10 seconds pass.
                    while (!output.ToString().Contains("Rejected Work Affords") && clock.Elapsed < TimeSpan.FromSeconds(10))
                        Application.DoEvents();
                    panel.Close();
                }
            }
            finally { Console.SetOut(saved); csAppConfig.dataRefreshTime = 60; }

            Assert.Contains("You Have 2 New Assignment", output.ToString());
            Assert.Contains("You have 1 rejected work affords!", output.ToString());
            // The Monday warning date is today exactly when the test runs on a Monday.
            Assert.Equal(DateTime.Today.DayOfWeek == DayOfWeek.Monday, Settings.Default.PreviousWarnMondayDate.Date == DateTime.Today);
        }
    }
}
