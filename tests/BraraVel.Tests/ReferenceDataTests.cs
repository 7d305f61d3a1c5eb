/*
 * Each test seeds the scheduleClient SQLite database with the rows and work helpers, calls the
 * static repositories directly and compares what they return, so a result rests only on the rows
 * the test inserts plus what the shipped SQL files create. Several tests change
 * csAppConfig.CompanyID partway through to show that the same call then answers for the other
 * company; the next test's TestDatabase sets that static value back to 1. Expected lists are
 * compared in order, so they also fix the sort order each repository uses.
 */
using System;
using System.Linq;
using BraraVel.DataAccessLayer;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// Projects, folders (the program's phases), disciplines, departments and resources; each
    /// read is limited to csAppConfig.CompanyID.
    /// </summary>
    [Trait(TestDatabase.Trait, "sqlite")]
    public class ReferenceDataTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own database folder
        /// and freshly reset static settings.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() { db.Dispose(); }

        private void rows(string table, string columns, params object[][] values)
        {
            string parameters = string.Join(", ", values[0].Select((v, i) => "@p" + i));
            foreach (var row in values)
                db.Execute("scheduleClient", "INSERT INTO [" + table + "] (" + columns + ") VALUES (" + parameters + ")", row);
        }

        /// <summary>
        /// Adds a Work row to project 1, added by user 1. SQLite's || operator joins 'W' to the id
        /// to make the name, so work(5, …) is named W5. Start and end stay null unless given.
        /// </summary>
        private void work(int id, int folderId, int disciplineId, double estimated, bool completed = false, DateTime? start = null, DateTime? end = null)
        {
            db.Execute("scheduleClient", "INSERT INTO [Work] ([ID], [Name], [EstimatedDuration], [Completed], [ProjectID], [AddedByID], [FolderID], [DisciplineID], [StartDate], [EndDate]) VALUES (@p0, 'W' || @p0, @p1, @p2, 1, 1, @p3, @p4, @p5, @p6)",
                id, estimated, completed, folderId, disciplineId, start, end);
        }

        /// <summary>
        /// Reads a work's name straight from the table, bypassing the repositories, to check that
        /// renaming a folder leaves its works alone.
        /// </summary>
        private string workName(int id)
        {
            return (string)db.Scalar("scheduleClient", "SELECT [Name] FROM [Work] WHERE [ID] = @p0", id);
        }

        [Fact]
        public void ProjectsAreListedByCompanyAndCompletion()
        {
            // Project 2 is the only finished one, and project 3 belongs to company 2.
            rows("Project", "[ID], [Name], [CompanyID], [IsComplete]", new object[] { 1, "Bravo", 1, false }, new object[] { 2, "Alpha", 1, true }, new object[] { 3, "Other", 2, false }, new object[] { 4, "Charlie", 1, false });
            // The list is alphabetical, not by ID: Bravo has ID 1 yet comes second.
            Assert.Equal(new[] { "Alpha", "Bravo", "Charlie" }, repoProject.getAllRecords().Select(p => p.Name));
            Assert.Equal(new[] { "Alpha" }, repoProject.getFinishedRecords().Select(p => p.Name));
            Assert.Equal(new[] { "Bravo", "Charlie" }, repoProject.getUnFinishedRecords().Select(p => p.Name));
            // A lookup by ID yields just the name. Project 3 exists but belongs to another
            // company, so the answer is null.
            Assert.Equal("Bravo", repoProject.getProjectByProjectId(1));
            Assert.Null(repoProject.getProjectByProjectId(3));
            csAppConfig.CompanyID = 2;
            Assert.Equal(new[] { "Other" }, repoProject.getAllRecords().Select(p => p.Name));
        }

        [Fact]
        public void AssignedProjectsAreThoseOfTheUsersAssignmentsWithProject473ForCompany2()
        {
            // Project 473 is in company 2, and nobody is assigned to it.
            rows("Project", "[ID], [Name], [CompanyID], [IsComplete]", new object[] { 1, "Bravo", 1, false }, new object[] { 2, "Alpha", 1, false }, new object[] { 3, "Other", 2, false }, new object[] { 473, "Shared", 2, false });
            rows("Assignment", "[AssignedToID], [ProjectID], [Priority], [AssignedByID], [DepartmentID], [CreateDate]", new object[] { 7, 1, 0, 1, 0, DateTime.Today }, new object[] { 7, 3, 0, 1, 0, DateTime.Today }, new object[] { 8, 2, 0, 1, 0, DateTime.Today });
            // User 7 is assigned to projects 1 and 3, but only project 1 is in company 1.
            Assert.Equal(new[] { "Bravo" }, repoProject.getOnlyAssignedToRecords(7).Select(p => p.Name));
            // A user with no assignment rows gets an empty list in company 1.
            Assert.Empty(repoProject.getOnlyAssignedToRecords(9));
            csAppConfig.CompanyID = 2;
            Assert.Equal(new[] { "Other", "Shared" }, repoProject.getOnlyAssignedToRecords(7).Select(p => p.Name));
            // User 9 still sees project 473 in company 2 despite having no assignments.
            Assert.Equal(new[] { "Shared" }, repoProject.getOnlyAssignedToRecords(9).Select(p => p.Name));
        }

        [Fact]
        public void PhasesAreCreatedAndRenamedWithoutTheirWorks()
        {
            // Folder 2 is in company 2, so company 1 must not read it.
            rows("Folder", "[ID], [Name], [CompanyID]", new object[] { 1, "Concept", 1 }, new object[] { 2, "Tender", 2 });
            work(1, 1, 1, 1);
            work(2, 2, 1, 1);
            // The new folder goes to the current company, since the next listing shows it beside
            // Concept.
            Assert.True(repoFolder.folderCreate("Basic Design"));
            Assert.Equal(new[] { "Basic Design", "Concept" }, repoFolder.getAllRecords().Select(f => f.Name));
            Assert.Equal("Concept", repoFolder.getFolderRecordById(1).Name);
            Assert.Null(repoFolder.getFolderRecordById(2));

            repoFolder.updateRecord(new Folder { ID = 1, Name = "Preliminary" });
            // Renaming another company's folder is attempted too; only folder 1's new name is
            // checked.
            repoFolder.updateRecord(new Folder { ID = 2, Name = "Preliminary" });
            Assert.Equal("Preliminary", repoFolder.getFolderRecordById(1).Name);
            // Both works keep their W-names after the two renames.
            Assert.Equal("W1", workName(1));
            Assert.Equal("W2", workName(2));
        }

        [Fact]
        public void APhaseIsDeletedOnlyWhenEmpty()
        {
            rows("Folder", "[ID], [Name], [CompanyID]", new object[] { 1, "Concept", 1 }, new object[] { 2, "Tender", 1 }, new object[] { 3, "Other", 2 });
            work(1, 1, 1, 1);
            string message;
            // Folder 1 still holds work 1, so the delete is refused with a message.
            Assert.False(repoFolder.deleteFolderIfEmpty(1, out message));
            Assert.Equal("This folder contains work items. Please delete them first.", message);
            // Folder 3 exists but in company 2, so it is reported as not found.
            Assert.False(repoFolder.deleteFolderIfEmpty(3, out message));
            Assert.Equal("Folder not found.", message);
            // On success the message is an empty string rather than null.
            Assert.True(repoFolder.deleteFolderIfEmpty(2, out message));
            Assert.Equal("", message);
            Assert.Equal(new[] { "Concept" }, repoFolder.getAllRecords().Select(f => f.Name));
        }

        [Fact]
        public void PhaseProgressIsPlannedAndActualShareOfTheEstimateAtADate()
        {
            // Sets an 8-hour working day for the hour entries below.
            csAppConfig.companyDayWorkHour = 8;
            // The Design works' estimates add up to 20 (2 + 10 + 4 + 4). Work 5 sits in folder 3
            // and stays out of both ratios.
            rows("Folder", "[ID], [Name], [CompanyID]", new object[] { 1, "Design", 1 }, new object[] { 2, "Empty", 1 }, new object[] { 3, "Other", 1 });
            work(1, 1, 1, 2, completed: true);
            work(2, 1, 1, 10, start: new DateTime(2026, 3, 1), end: new DateTime(2026, 3, 10));
            work(3, 1, 1, 4);
            work(4, 1, 1, 4, start: new DateTime(2026, 2, 20), end: new DateTime(2026, 3, 2));
            work(5, 3, 1, 100, start: new DateTime(2026, 2, 20), end: new DateTime(2026, 3, 2));
            // These entries get no Status column value. The 80 hours belong to work 5 in another
            // folder.
            rows("WorkAfford", "[WorkID], [Hours], [Date], [OVERWORK], [PersonID], [ProjectID]",
                new object[] { 1, 9, new DateTime(2026, 3, 1), false, 1, 1 }, new object[] { 2, 16, new DateTime(2026, 3, 3), false, 1, 1 },
                new object[] { 2, 8, new DateTime(2026, 3, 4), false, 1, 1 }, new object[] { 5, 80, new DateTime(2026, 3, 1), false, 1, 1 });
            // A rejected entry on work 2 before the date, which is expected to be left out.
            rows("WorkAfford", "[WorkID], [Hours], [Date], [OVERWORK], [PersonID], [ProjectID], [Status]", new object[] { 2, 3, new DateTime(2026, 3, 2), false, 1, 1, "DMRejected" });

            var (planned, actual) = repoFolder.GetEngineeringPhaseFromDisciplines(1, "Design", new DateTime(2026, 3, 3), false);
            // Planned 9 of 20 fits three parts: work 1's full 2 as completed, work 4's 4 because
            // it ended on 2 March, and 3 of work 2's 10 calendar days by 3 March. Work 3 has no
            // dates.
            Assert.Equal(9.0 / 20, planned, 6);
            // Actual 4 of 20 fits work 1's completed 2 plus work 2's 16 hours on 3 March at 8
            // hours a day. The hours on 4 March fall after the date.
            Assert.Equal(4.0 / 20, actual, 6);
            // A folder without works gives (0, 0) for both ratios.
            Assert.Equal((0.0, 0.0), repoFolder.GetEngineeringPhaseFromDisciplines(1, "Empty", new DateTime(2026, 3, 3), false));
        }

        [Fact]
        public void DisciplinesByPhaseCompanyAndUserWithAllGrantedOnceToManagers()
        {
            rows("Folder", "[ID], [Name], [CompanyID]", new object[] { 1, "Design", 1 }, new object[] { 2, "Tender", 1 });
            // Both companies have a discipline named All: ID 4 in company 2 and ID 6 in company 1.
            rows("Discipline", "[ID], [Name], [CompanyID]", new object[] { 1, "Structure", 1 }, new object[] { 2, "Interior", 1 }, new object[] { 3, "Electric", 1 }, new object[] { 4, "All", 2 }, new object[] { 5, "Naval", 2 }, new object[] { 6, "All", 1 });
            rows("User", "[ID], [Name], [Status], [CompanyID]", new object[] { 1, "Ada", "Administrator", 1 }, new object[] { 2, "Berk", "DesignManager", 1 }, new object[] { 3, "Can", "Engineer", 1 });
            // User 3 has Structure and Interior, and user 2 already has company 1's All.
            rows("UserDiscipline", "[UserID], [DisciplineID]", new object[] { 3, 1 }, new object[] { 3, 2 }, new object[] { 2, 6 });
            work(1, 1, 1, 1);
            work(2, 1, 2, 1);
            work(3, 1, 1, 1);
            work(4, 2, 3, 1);
            // Only disciplines used by Design works are listed, sorted by name. Structure appears
            // once although works 1 and 3 share it, and Electric is used only in Tender.
            Assert.Equal(new[] { "Interior", "Structure" }, repoDiscipline.GetDisciplinesByFolderText(1, "Design"));
            // Company 2's All and Naval are left out.
            Assert.Equal(new[] { "All", "Electric", "Interior", "Structure" }, repoDiscipline.getAllRecords().Select(d => d.Name));
            // The test sorts the names here because the method's own order is not asserted.
            Assert.Equal(new[] { "Interior", "Structure" }, repoDiscipline.getUserDisciplinesName(3).OrderBy(n => n));
            Assert.Equal(new[] { 1, 2 }, repoDiscipline.getUserDisciplines(3).Select(d => d.ID).OrderBy(i => i));

            // Covers a repeated call for the same user, a manager who already has All, an
            // Engineer, and a user that does not exist.
            foreach (int user in new[] { 1, 1, 2, 3, 99 })
                repoDiscipline.setUserDisciplinesAllForDMandAdmin(user);
            // Two calls still leave user 1 with a single row, and it points at company 1's All (ID
            // 6), not ID 4.
            Assert.Equal(new[] { 6 }, repoDiscipline.getUserDisciplines(1).Select(d => d.ID));
            Assert.Equal(new[] { "All" }, repoDiscipline.getUserDisciplinesName(2));
            // The Engineer is not granted All by this call.
            Assert.DoesNotContain("All", repoDiscipline.getUserDisciplinesName(3));
        }

        [Fact]
        public void DepartmentsAreThoseOfTheCompany()
        {
            rows("Department", "[Name], [CompanyID]", new object[] { "Interior", 1 }, new object[] { "Engineering", 1 }, new object[] { "Sales", 2 });
            // The list is sorted by name, and Sales is left out because it is in company 2.
            Assert.Equal(new[] { "Engineering", "Interior" }, repoDepartment.getRecords().Select(d => d.Name));
        }

        [Fact]
        public void ResourcesAreCreatedRenamedAndDeletedWithinTheCompany()
        {
            // Resource 2 is in company 2. Ali, created next, takes ID 3 as the next rowid, which
            // the test relies on further down.
            rows("Resource", "[ID], [Name], [CompanyID]", new object[] { 1, "Zeynep", 1 }, new object[] { 2, "Outside", 2 });
            Assert.True(repoResource.ResourceCreate("Ali"));
            Assert.Equal(new[] { "Ali", "Zeynep" }, repoResource.getAllRecords().Select(r => r.Name));

            repoResource.updateRecord(new Resource { ID = 1, Name = "Zeynep K." });
            // Renaming another company's resource must not change it, as the direct read below
            // confirms.
            repoResource.updateRecord(new Resource { ID = 2, Name = "Renamed" });
            Assert.Equal("Zeynep K.", repoResource.getResourceRecordById(1).Name);
            Assert.Null(repoResource.getResourceRecordById(2));
            // This read goes straight to the table, so the repository's company filter cannot hide
            // a change.
            Assert.Equal("Outside", db.Scalar("scheduleClient", "SELECT [Name] FROM [Resource] WHERE [ID] = 2"));

            string message;
            // Another company's resource is reported as not found.
            Assert.False(repoResource.deleteResourceIfEmpty(2, out message));
            Assert.Equal("Resource not found.", message);
            // Ali is still a work's resource: it is not deleted.
            rows("Folder", "[ID], [Name], [CompanyID]", new object[] { 1, "Concept", 1 });
            // The work row is given discipline 0; only its resource matters in this test.
            work(1, 1, 0, 1);
            // Points the only work row at resource 3, which is Ali.
            db.Execute("scheduleClient", "UPDATE [Work] SET [ResourceID] = 3");
            Assert.False(repoResource.deleteResourceIfEmpty(3, out message));
            Assert.Equal("Resource is in use.", message);
            // No work uses resource 1, so it is deleted and the message is empty.
            Assert.True(repoResource.deleteResourceIfEmpty(1, out message));
            Assert.Equal("", message);
            Assert.Equal(new[] { "Ali" }, repoResource.getAllRecords().Select(r => r.Name));
        }
    }
}
