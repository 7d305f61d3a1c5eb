/*
 * Tests repoInventoryCleanup against a SQLite database seeded fresh for each test by the
 * constructor. Projects, equipment systems and sub-categories, equipment, schedule rows and
 * analytics links are spread across two companies. The ids returned by the inserts are kept in
 * fields so assertions can name exact rows. The tests cover listing projects and building a plan
 * without deleting anything. They also cover executing a plan inside one rollback-on-failure unit,
 * the summary text, plan emptiness and name normalisation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.DataAccessLayer;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class InventoryCleanupTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();
        private readonly int alpha, beta, gamma, other, deck, hull, aft, fwd, spare, kept, freed, unused, alphaRow, betaFreed, betaKept;
        /// <summary>
        /// Ordered from child to parent tables; Counts and the removed-count checks index results
        /// in this same order.
        /// </summary>
        private static readonly string[] Tables = { "EquipmentLink", "ProjectEquipment", "Equipment", "EquipmentSubCategory", "EquipmentSystem" };

        /// <summary>
        /// Alpha is kept and uses "kept"; beta's rows use "freed" and "kept"; "unused" has no row.
        /// Deck keeps its sub-category Aft through "kept"; Hull has only "unused" and the empty Spare.
        /// </summary>
        public InventoryCleanupTests()
        {
            const string project = "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES (@p0, @p1, 0)";
            alpha = Add(project, "Alpha", 1); beta = Add(project, "beta", 1); gamma = Add(project, "Gamma", 1); other = Add(project, "Other", 2);
            const string system = "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES (@p0, @p1)";
            deck = Add(system, "Deck", 1); hull = Add(system, "Hull", 1);
            // A same-named system in company 2 with its own equipment; no plan may touch it, and
            // it stays in the counts after Execute.
            int foreignSystem = Add(system, "Deck", 2);
            const string subCategory = "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES (@p0, @p1)";
            aft = Add(subCategory, "Aft", deck); fwd = Add(subCategory, "Fwd", deck); spare = Add(subCategory, "Spare", hull);
            const string equipment = "INSERT INTO [Equipment] ([EquipmentSystemID], [EquipmentSubCategoryID], [CompanyID]) VALUES (@p0, @p1, @p2)";
            // Equipment "unused" has no sub-category and no schedule row at all.
            kept = Add(equipment, deck, aft, 1); freed = Add(equipment, deck, fwd, 1); unused = Add(equipment, hull, null, 1);
            Add(equipment, foreignSystem, null, 2);
            const string row = "INSERT INTO [ProjectEquipment] ([EquipmentID], [ProjectID], [Quantity], [HasDrawing], [IsOrdered]) VALUES (@p0, @p1, 1, 0, 0)";
            alphaRow = Add(row, kept, alpha); betaFreed = Add(row, freed, beta); betaKept = Add(row, kept, beta);
            const string link = "INSERT INTO [EquipmentLink] ([SchedulerID], [WeightID]) VALUES (@p0, @p1)";
            // Each link ties a schedule row to a weight id. Once beta's rows go, weight 11 loses
            // both its links while 12 keeps alpha's, so only 11 is reported as unlinked.
            Add(link, alphaRow, 12); Add(link, betaFreed, 11); Add(link, betaKept, 11);
        }

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// The id that db.Insert returns is what the fixture stores for each seeded row.
        /// </summary>
        private int Add(string sql, params object[] values)
        {
            return db.Insert("scheduleClient", sql, values);
        }

        private long[] Counts()
        {
            // SQLite returns COUNT(*) as a 64-bit integer, so the boxed value is unboxed straight
            // to long.
            return Tables.Select(t => (long)db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [" + t + "]")).ToArray();
        }

        [Fact]
        public void ProjectsAreListedWithTheirScheduleRowCounts()
        {
            // Gamma appears with zero rows; company 2's project "Other" is not listed.
            Assert.Equal(new[] { Tuple.Create(alpha, "Alpha", 1), Tuple.Create(beta, "beta", 2), Tuple.Create(gamma, "Gamma", 0) },
                         repoInventoryCleanup.GetProjectsWithInventoryCount());
        }

        [Fact]
        public void APlanCountsWhatACleanupWouldRemoveAndDeletesNothing()
        {
            var before = Counts();
            // Keeping alpha and other: other is a company 2 project and is dropped from the kept
            // ids. Beta's two rows go, which frees "freed", while "unused" never had a row. Fwd
            // and the empty Spare lose all equipment, and Hull holds only "unused", so Hull goes
            // while Deck survives through kept and Aft.
            var plan = repoInventoryCleanup.BuildPlan(new[] { alpha, other }, true, true);
            Assert.Equal(new[] { alpha }, plan.KeepProjectIds);
            Assert.Equal(new[] { "Alpha" }, plan.KeepProjectNames);
            Assert.Equal(new[] { betaFreed, betaKept }, plan.ProjectEquipmentIds);
            Assert.Equal(new KeyValuePair<string, int>("beta", 2), Assert.Single(plan.AffectedProjects));
            Assert.Equal(2, plan.EquipmentLinkIds.Count);
            Assert.Equal(new[] { 11 }, plan.UnlinkedWeightIds);
            Assert.Equal(new[] { freed, unused }, plan.EquipmentIds);
            Assert.Equal(new[] { fwd, spare }, plan.SubCategoryIds);
            Assert.Equal(new[] { hull }, plan.SystemIds);
            Assert.Equal(before, Counts());

            // Each purge step is asked for separately; without the equipment step there is no category step.
            plan = repoInventoryCleanup.BuildPlan(new[] { alpha }, true, false);
            // Without category purging, the two freed equipment items are still planned but no
            // sub-category or system is.
            Assert.Equal((2, 0, 0), (plan.EquipmentIds.Count, plan.SubCategoryIds.Count, plan.SystemIds.Count));
            plan = repoInventoryCleanup.BuildPlan(new[] { alpha }, false, true);
            Assert.Equal((2, 0, 0, 0), (plan.ProjectEquipmentIds.Count, plan.EquipmentIds.Count, plan.SubCategoryIds.Count, plan.SystemIds.Count));
        }

        [Fact]
        public void ExecuteDeletesExactlyThePlannedRows()
        {
            // Removed per table: 2 links, 2 rows, 2 equipment, 2 sub-categories, 1 system. What
            // remains is alpha's link and row, kept plus company 2's equipment, Aft, and both Deck
            // systems.
            var removed = repoInventoryCleanup.Execute(repoInventoryCleanup.BuildPlan(new[] { alpha }, true, true));
            Assert.Equal(new[] { 2, 2, 2, 2, 1 }, Tables.Select(t => removed[t]));
            Assert.Equal(new long[] { 1, 1, 2, 1, 2 }, Counts());
            Assert.Equal(alphaRow, Convert.ToInt32(db.Scalar("scheduleClient", "SELECT [SchedulerID] FROM [EquipmentLink]")));
            Assert.Equal(aft, Convert.ToInt32(db.Scalar("scheduleClient", "SELECT [ID] FROM [EquipmentSubCategory]")));
        }

        [Fact]
        public void AFailedStepRollsTheWholeCleanupBack()
        {
            var plan = repoInventoryCleanup.BuildPlan(new[] { alpha }, true, true);
            var before = Counts();
            // Renaming the system table makes the last delete step fail after the earlier ones
            // ran. Counts equal to before then show those earlier deletes were rolled back. The
            // table is renamed back first because Counts queries it by its original name.
            db.Execute("scheduleClient", "ALTER TABLE [EquipmentSystem] RENAME TO [EquipmentSystemGone]");
            Assert.ThrowsAny<Exception>(() => repoInventoryCleanup.Execute(plan));
            db.Execute("scheduleClient", "ALTER TABLE [EquipmentSystemGone] RENAME TO [EquipmentSystem]");
            Assert.Equal(before, Counts());
        }

        [Fact]
        public void TheSummaryNamesKeptProjectsCountsAndLostAnalyticsLinks()
        {
            var plan = repoInventoryCleanup.BuildPlan(new[] { alpha }, true, true);
            Assert.False(plan.IsEmpty);
            string summary = plan.BuildSummary();
            foreach (string line in new[] { "KEPT PROJECTS (1)", "   • Alpha", "   EquipmentLink .......... 2", "   EquipmentSystem ........ 1",
                                            "   1 WeightInfo row(s) lose their scheduler link", "PROJECTS BEING EMPTIED (1)", "   • beta  —  2 row(s)" })
                Assert.Contains(line + Environment.NewLine, summary);

            // A default plan keeps no project, so the summary warns that every inventory is
            // cleared and omits the analytics and emptied-project sections.
            summary = new csInventoryCleanupPlan().BuildSummary();
            Assert.Contains("(none — EVERY project's inventory will be cleared!)", summary);
            Assert.DoesNotContain("ANALYTICS", summary);
            Assert.DoesNotContain("PROJECTS BEING EMPTIED", summary);
        }

        [Fact]
        public void APlanWithOnlyLinksIsEmpty()
        {
            // Links and unlinked weights alone do not make a plan non-empty, and keeping every
            // company 1 project with both purges off plans nothing.
            Assert.True(new csInventoryCleanupPlan { EquipmentLinkIds = { 1 }, UnlinkedWeightIds = { 2 } }.IsEmpty);
            Assert.True(repoInventoryCleanup.BuildPlan(new[] { alpha, beta, gamma }, false, false).IsEmpty);
        }

        [Fact]
        public void NamesAreComparedWithoutSpacesHyphensUnderscoresOrCase()
        {
            // Spaces, hyphens and underscores are removed and the rest uppercased; null gives an
            // empty string.
            Assert.Equal("ABCD", repoInventoryCleanup.NormalizeName(" ab-c_d "));
            Assert.Equal("", repoInventoryCleanup.NormalizeName(null));
        }
    }
}
