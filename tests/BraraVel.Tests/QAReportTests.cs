/*
 * Tests repoQAReport and repoQAReportItemType against a fresh database per test. The seed is
 * project Alpha, users Ana and Ben, the work Hull plating, and the subject Welding with item types
 * Seams and Beads, all in company 1. The Report helper creates a report by Ana on that work, then
 * its items from a dictionary keyed by item type. The tests check company-scoped lookups, name and
 * date ordering, cascading deletes of item types and subjects, and that only the report's creator,
 * taken from Settings.Default.userId, can delete it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Properties;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class QAReportTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly int alpha, plating, ana, ben, welding, seams, beads;
        private readonly DateTime day = new DateTime(2026, 4, 1, 9, 30, 0);

        public QAReportTests()
        {
            alpha = Add("INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Alpha', 1, 0)");
            ana = Add("INSERT INTO [User] ([Name], [Status], [CompanyID]) VALUES ('Ana', 'Engineer', 1)");
            ben = Add("INSERT INTO [User] ([Name], [Status], [CompanyID]) VALUES ('Ben', 'Engineer', 1)");
            plating = Add("INSERT INTO [Work] ([Name], [EstimatedDuration], [Completed], [ProjectID], [AddedByID], [FolderID], [DisciplineID]) VALUES ('Hull plating', 1, 0, @p0, @p1, 0, 0)", alpha, ana);
            welding = Add("INSERT INTO [QASubject] ([Name], [CompanyID]) VALUES ('Welding', 1)");
            seams = Add("INSERT INTO [QAReportItemType] ([Name], [SubjectID]) VALUES ('Seams', @p0)", welding);
            beads = Add("INSERT INTO [QAReportItemType] ([Name], [SubjectID]) VALUES ('Beads', @p0)", welding);
        }

        public void Dispose() { db.Dispose(); }

        private int Add(string sql, params object[] values)
        {
            return db.Insert("scheduleClient", sql, values);
        }

        private long Count(string table)
        {
            // COUNT(*) comes back as a long, so the assertions compare with 1L and 0L.
            return (long)db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [" + table + "]");
        }

        private int Report(int subject, DateTime date, params (int type, bool isControlled, string note)[] items)
        {
            int id = repoQAReport.createReport(alpha, subject, plating, ana, date);
            // Each item type may appear once per report, since ToDictionary throws on a duplicate
            // key.
            repoQAReport.createReportItems(id, items.ToDictionary(i => i.type, i => (i.isControlled, i.note)));
            return id;
        }

        [Fact]
        public void SubjectsAreCreatedFoundByNameAndListed()
        {
            // A Painting subject of company 2 already exists. The created one is found with
            // CompanyID 1, and the list holds a single Painting.
            db.Execute("scheduleClient", "INSERT INTO [QASubject] ([Name], [CompanyID]) VALUES ('Painting', 2)");
            repoQAReport.createSubject("Painting");
            Assert.Equal(1, repoQAReport.getSubjectByName("Painting").CompanyID);
            Assert.Null(repoQAReport.getSubjectByName("Rigging"));
            Assert.Equal(new[] { "Painting", "Welding" }, repoQAReport.getSubjects().Select(s => s.Name));
        }

        [Fact]
        public void ItemTypesAreCreatedInBothFormsAndFound()
        {
            int painting = Add("INSERT INTO [QASubject] ([Name], [CompanyID]) VALUES ('Painting', 1)");
            repoQAReport.createItemType("Gloss", painting);
            // Create returns the new item type's ID, which getItemType must return for the same
            // name and subject.
            int primer = repoQAReportItemType.Create("Primer", painting);
            Assert.Equal(primer, repoQAReport.getItemType("Primer", painting).ID);
            Assert.Null(repoQAReport.getItemType("Primer", welding));
            Assert.Equal(new[] { "Gloss", "Primer" }, repoQAReport.getSubjectItemTypes(painting).Select(t => t.name));
            // Item types are listed by name, Beads before Seams, although Seams was inserted
            // first.
            Assert.Equal(new[] { beads, seams }, repoQAReport.getSubjectItemTypes(welding).Select(t => t.Id));
        }

        [Fact]
        public void AReportIsSavedWithItsItemsAndListedWithItsNames()
        {
            int later = Report(welding, day, (seams, true, "ok"), (beads, false, "redo"));
            int earlier = Report(welding, day.AddDays(-1));

            var reports = repoQAReport.getReportsOfProject(alpha);
            // Reports are listed by date: the one dated a day earlier comes first although it was
            // created second.
            Assert.Equal(new[] { earlier, later }, reports.Select(r => r.Id));
            Assert.Equal(("Alpha", "Hull plating", "Welding", "Ana", day), (reports[1].projectName, reports[1].workName, reports[1].subjectName, reports[1].userName, reports[1].datetime));
            // Items are listed by their type's name, so Beads comes before Seams.
            Assert.Equal(new[] { ("Beads", false, "redo"), ("Seams", true, "ok") }, repoQAReport.getReportItems(later).Select(i => (i.itemName, i.isControlled, i.Note)));
        }

        [Fact]
        public void DeletingItemTypesTakesTheirItemsInEveryReport()
        {
            int first = Report(welding, day, (seams, true, ""), (beads, true, ""));
            Report(welding, day, (seams, false, ""));
            // deleteItems takes item type IDs; the Seams items go from both reports, leaving one
            // Beads item.
            repoQAReport.deleteItems(new List<int> { seams });
            Assert.Equal("Beads", Assert.Single(repoQAReport.getSubjectItemTypes(welding)).name);
            Assert.Equal(1, Count("QAReportItem"));
            Assert.Equal("Beads", Assert.Single(repoQAReport.getReportItems(first)).itemName);
        }

        [Fact]
        public void DeletingASubjectTakesItsItemTypesItemsAndReports()
        {
            int painting = Add("INSERT INTO [QASubject] ([Name], [CompanyID]) VALUES ('Painting', 1)");
            int primer = Add("INSERT INTO [QAReportItemType] ([Name], [SubjectID]) VALUES ('Primer', @p0)", painting);
            Report(welding, day, (seams, true, ""), (beads, true, ""));
            int kept = Report(painting, day, (primer, true, ""));
            repoQAReport.deleteSubjects(new List<int> { welding });
            Assert.Equal("Painting", Assert.Single(repoQAReport.getSubjects()).Name);
            Assert.Equal(kept, Assert.Single(repoQAReport.getReportsOfProject(alpha)).Id);
            // Only Primer and the single item of the Painting report remain after Welding's types,
            // items and reports are deleted.
            Assert.Equal((1L, 1L), (Count("QAReportItemType"), Count("QAReportItem")));
        }

        [Fact]
        public void AReportIsDeletedOnlyByTheUserWhoMadeIt()
        {
            int report = Report(welding, day, (seams, true, ""));
            Settings.Default.userId = ben;
            // Ben did not create the report, so nothing is deleted.
            Assert.False(repoQAReport.DeleteIfUserMatches(report));
            Settings.Default.userId = ana;
            Assert.True(repoQAReport.DeleteIfUserMatches(report));
            Assert.Equal((0L, 0L), (Count("QAReport"), Count("QAReportItem")));
            // The report is already gone, so a second delete returns false.
            Assert.False(repoQAReport.DeleteIfUserMatches(report));
        }
    }
}
