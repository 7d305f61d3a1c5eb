/*
 * Checks the equipment repository against the two SQLite databases of a TestDatabase. The
 * scheduler database holds systems, sub-categories, catalog equipment, project rows and links, and
 * the analytics database holds yacht weight items. Each test starts from one project, system and
 * catalog pump made in the constructor, adds further rows with raw SQL through the small helpers,
 * then calls repoEquipment or repoProjectLink and checks the result through the repository or by
 * counting table rows. EquipmentLink ties project rows to analytics items and ProjectLink ties
 * projects to yachts; the tests check that saves, edits and deletes reach the analytics side only
 * through those links. Rows of company 2 are added to show they stay out of the listings checked,
 * and where a failure shows a modal message, Dialogs.Answer clicks it away and returns its texts.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using BraraVel.DataAccessLayer;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// Tags the class with the SQLite trait, so an xUnit run can include or exclude these
    /// database-backed tests by that trait.
    /// </summary>
    [Trait(TestDatabase.Trait, "sqlite")]
    public class EquipmentTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance of the class for each test, so every test gets its own
        /// databases, and Dispose releases them again.
        /// </summary>
        private readonly TestDatabase db = new TestDatabase();
        /// <summary>
        /// Ids of the seeded project, system and catalog pump that every test refers to; they are
        /// set once in the constructor.
        /// </summary>
        private readonly int alpha, deck, pump;

        public EquipmentTests()
        {
            // The project and system belong to company 1, and the pump has brand X, model M1 and
            // the weight text '2.5'; later tests compute analytics weights from that text, e.g. 2
            // × 2.5 = 5.0.
            alpha = Add("scheduleClient", "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Alpha', 1, 0)");
            deck = Add("scheduleClient", "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES ('Deck', 1)");
            pump = Add("scheduleClient", "INSERT INTO [Equipment] ([EquipmentSystemID], [CompanyID], [GeneralDescription], [Brand], [Model], [Weight]) VALUES (@p0, 1, 'Pump', 'X', 'M1', '2.5')", deck);
        }

        public void Dispose() { db.Dispose(); }

        private int Add(string database, string sql, params object[] values)
        {
            return db.Insert(database, sql, values);
        }

        private int Row(int project, int equipment)
        {
            return Add("scheduleClient", "INSERT INTO [ProjectEquipment] ([EquipmentID], [ProjectID], [Quantity], [HasDrawing], [IsOrdered]) VALUES (@p0, @p1, 1, 0, 0)", equipment, project);
        }

        /// <summary>
        /// Adds an analytics weight item on yacht 7 with zero weight and centres, so a test can
        /// link a row to it and see whether it survives a delete or an edit.
        /// </summary>
        private int Item(string item, int quantity = 1)
        {
            return Add("analytics", "INSERT INTO [WeightInfo] ([YachtID], [Weight], [LCG], [TCG], [VCG], [Item], [Quantity]) VALUES (7, 0, 0, 0, 0, @p0, @p1)", item, quantity);
        }

        /// <summary>
        /// Ties a project row (SchedulerID) to an analytics item (WeightID); the tests also pass
        /// weight ids 1 and 3, for which no item exists.
        /// </summary>
        private void Link(int row, int weightId)
        {
            db.Execute("scheduleClient", "INSERT INTO [EquipmentLink] ([SchedulerID], [WeightID]) VALUES (@p0, @p1)", row, weightId);
        }

        /// <summary>
        /// Puts SELECT COUNT(*) FROM in front of the text, so callers pass only a table name;
        /// SQLite returns the count as a 64-bit integer, hence the cast to long.
        /// </summary>
        private long Count(string database, string sql, params object[] values)
        {
            return (long)db.Scalar(database, "SELECT COUNT(*) FROM " + sql, values);
        }

        /// <summary>
        /// Makes the analytics database unreachable: pooled connections are cleared first so no
        /// open handle blocks the delete, then a directory takes the file's path, so opening it
        /// fails instead of SQLite creating a new empty database there.
        /// </summary>
        private void AnalyticsOutage()
        {
            string file = Path.Combine(db.Folder, "analytics.db");
            SQLiteConnection.ClearAllPools();
            File.Delete(file);
            Directory.CreateDirectory(file);
        }

        /// <summary>
        /// A company-2 system also named Hull, with its own sub-category Fwd, shows that lookup by
        /// name and the listings keep to company 1: the new Hull has CompanyID 1, and only Deck and
        /// Hull are listed, in name order.
        /// </summary>
        [Fact]
        public void SystemsAndSubCategoriesAreCreatedFoundListedAndDeleted()
        {
            int foreign = Add("scheduleClient", "INSERT INTO [EquipmentSystem] ([Name], [CompanyID]) VALUES ('Hull', 2)");
            db.Execute("scheduleClient", "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES ('Fwd', @p0)", foreign);
            repoEquipment.createEquipmentSystem("Hull");
            var hull = repoEquipment.getEquipmentSystem("Hull");
            Assert.Equal(1, hull.CompanyID);
            Assert.Equal(new[] { "Deck", "Hull" }, repoEquipment.getAllEquipmentSystem().Select(s => s.Name));

            // getEquipmentSubCategoryById takes a system id and returns that system's
            // sub-categories; the full listing then holds only Aft and leaves out the company-2
            // Fwd.
            repoEquipment.createEquipmentSubCategory(hull.ID, "Aft");
            var aft = Assert.Single(repoEquipment.getEquipmentSubCategoryById(hull.ID));
            Assert.Equal("Aft", Assert.Single(repoEquipment.getAllSubCategory()).Name);
            Assert.Equal(2, repoEquipment.getAllSubEquipmentSystem().Count);
            // Deleting by sub-category id leaves company 1 with no sub-category at all.
            repoEquipment.deleteSubCategoryEquipmentRecords(new List<int> { aft.ID });
            Assert.Empty(repoEquipment.getAllSubCategory());
        }

        /// <summary>
        /// The pump is put into sub-category Aft and given an Alpha row linked to an analytics
        /// item, so deleting Deck has to clear all five scheduler tables below; the analytics item
        /// itself is not checked here.
        /// </summary>
        [Fact]
        public void DeletingASystemTakesItsSubCategoriesCatalogProjectRowsAndLinks()
        {
            int aftId = Add("scheduleClient", "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES ('Aft', @p0)", deck);
            db.Execute("scheduleClient", "UPDATE [Equipment] SET [EquipmentSubCategoryID] = @p0", aftId);
            Link(Row(alpha, pump), Item("Pump"));
            repoEquipment.deleteEquipmentSystemRecords(new List<int> { deck });
            // The table names are given without brackets; Count only puts them after FROM.
            foreach (string table in new[] { "EquipmentSystem", "EquipmentSubCategory", "Equipment", "ProjectEquipment", "EquipmentLink" })
                Assert.Equal(0, Count("scheduleClient", table));
        }

        /// <summary>
        /// addEquipment returns the new id, while a company-2 item in the same system is not found
        /// by its id.
        /// </summary>
        [Fact]
        public void CatalogEquipmentIsAddedFoundUpdatedInABatchAndDeleted()
        {
            int fan = repoEquipment.addEquipment(new Equipment { EquipmentSystemID = deck, GeneralDescription = "Fan", Brand = "Z" });
            Assert.Equal("Fan", repoEquipment.getEquipmentsById(fan).GeneralDescription);
            int foreign = Add("scheduleClient", "INSERT INTO [Equipment] ([EquipmentSystemID], [CompanyID], [GeneralDescription]) VALUES (@p0, 2, 'Fan')", deck);
            Assert.Null(repoEquipment.getEquipmentsById(foreign));

            // The batch holds a new entry equal to the stored pump (X, M1), an update of the pump
            // itself to M2, and a new Valve: the copy is counted and reported as a duplicate and
            // the other two are processed, giving (1, 2).
            var (duplicates, report, processed) = repoEquipment.equipmentsUpdateRecs(new List<Equipment>
            {
                new Equipment { CompanyID = 1, EquipmentSystemID = deck, GeneralDescription = "Pump", Brand = "X", Model = "M1" },
                new Equipment { ID = pump, CompanyID = 1, EquipmentSystemID = deck, GeneralDescription = "Pump", Brand = "X", Model = "M2" },
                new Equipment { EquipmentSystemID = deck, GeneralDescription = "Valve", Brand = "Y" },
            });
            Assert.Equal((1, 2), (duplicates, processed));
            Assert.Contains("Equipment: Pump (Brand: X, Model: M1) already exists.", report);
            // Only one Fan is listed, because the company-2 Fan is left out.
            Assert.Equal(new[] { "Fan", "Pump", "Valve" }, repoEquipment.getAllEquipments().Select(e => e.GeneralDescription));
            Assert.Equal("M2", repoEquipment.getEquipmentsById(pump).Model);

            // Project rows of deleted equipment go too, with their links.
            Link(Row(alpha, fan), 1);
            // The row's link points to weight id 1, which has no analytics item, and still both
            // the row and the link are removed with the Fan.
            repoEquipment.deleteEquipmentRecords(new List<int> { fan });
            Assert.Null(repoEquipment.getEquipmentsById(fan));
            Assert.Equal(0, Count("scheduleClient", "[ProjectEquipment]"));
            Assert.Equal(0, Count("scheduleClient", "[EquipmentLink]"));
        }

        /// <summary>
        /// Alpha is linked to yacht 7, the pump (the only equipment when the UPDATE runs) gets
        /// sub-category Aft, analytics has a sub-category 'AFT', and Fan has one Alpha row plus a
        /// row on a company-2 project.
        /// </summary>
        [Fact]
        public void ABatchOfProjectRowsIsSavedAndItsNewSchedulerRowsGoToTheLinkedYacht()
        {
            db.Execute("scheduleClient", "INSERT INTO [ProjectLink] ([SchedulerID], [WeightID]) VALUES (@p0, 7)", alpha);
            int aft = Add("scheduleClient", "INSERT INTO [EquipmentSubCategory] ([Name], [EquipmentSystemID]) VALUES ('Aft', @p0)", deck);
            db.Execute("scheduleClient", "UPDATE [Equipment] SET [EquipmentSubCategoryID] = @p0", aft);
            int analyticsAft = Add("analytics", "INSERT INTO [SubCategory] ([Name]) VALUES ('AFT')");
            int fan = Add("scheduleClient", "INSERT INTO [Equipment] ([EquipmentSystemID], [CompanyID], [GeneralDescription]) VALUES (@p0, 1, 'Fan')", deck);
            int existing = Row(alpha, fan);
            int foreignProject = Add("scheduleClient", "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Gamma', 2, 0)");
            Row(foreignProject, fan);

            // Entries: a new Fan row that repeats the existing one, an update of that row to
            // quantity 5, a new pump row of quantity 2 at Bow, and a pump row for the company-2
            // project marked as from Analytics; the report names the duplicate through the
            // Equipment and Project objects given with it.
            var (duplicates, report, processed) = repoEquipment.projectEquipmentUpdateRecs(new List<ProjectEquipment>
            {
                new ProjectEquipment { EquipmentID = fan, ProjectID = alpha, Equipment = new Equipment { GeneralDescription = "Fan" }, Project = new Project { Name = "Alpha" } },
                new ProjectEquipment { ID = existing, EquipmentID = fan, ProjectID = alpha, Quantity = 5 },
                new ProjectEquipment { EquipmentID = pump, ProjectID = alpha, Quantity = 2, Position = "Bow" },
                new ProjectEquipment { EquipmentID = pump, ProjectID = foreignProject, Quantity = 1, Source = "Analytics" },
            });
            Assert.Equal((1, 3), (duplicates, processed));
            Assert.Contains("ProjectEquipment: Fan already exists for Project: Alpha.", report);

            // Only the two Alpha rows are listed, with the updated quantity 5 and the new pump
            // row's 2, in id order.
            Assert.Equal(2, repoEquipment.getAllProjectEquipment().Count);
            Assert.Equal(new[] { 5, 2 }, repoEquipment.getAllProjectEquipmentByProjectId(alpha).OrderBy(r => r.ID).Select(r => r.Quantity));
            var pushed = repoEquipment.GetProjectEquipmentByEquipmentID(pump, alpha);
            // A row newly saved in this batch is marked as coming from the Scheduler.
            Assert.Equal("Scheduler", pushed.Source);

            // Only the new Scheduler row went up, as a Pending item linked back to it.
            var item = Assert.Single(new analyticsEntities().WeightInfo.ToList());
            // The item's yacht comes from the project link, its name and brand from the catalog
            // pump, its category from the system name and its location from Position; 'AFT'
            // matches the scheduler's 'Aft' by name without case.
            Assert.Equal((7, "Pump", "X", "Deck", analyticsAft, "Bow"), (item.YachtID, item.Item, item.Brand, item.Category, item.SubCategoryID.Value, item.Location));
            // Weight is quantity times unit weight, 2 × 2.5 = 5.0, the unit weight being read from
            // the catalog's text '2.5'.
            Assert.Equal((2, 2.5, 5.0, "Pending"), (item.Quantity.Value, item.UnitWeight.Value, item.Weight, item.Status));
            // GetLinkedWeightIds maps each given project row id to the id of the analytics item
            // linked to it.
            Assert.Equal(item.ID, repoEquipment.GetLinkedWeightIds(new List<int> { pushed.ID })[pushed.ID]);
        }

        [Fact]
        public void ANewSchedulerRowMatchingAnItemOnTheLinkedYachtIsLinkedToItNotAddedAgain()
        {
            // Three accepted Pump items follow: yacht 8 with brand X, yacht 7 with brand Y, and
            // yacht 7 with brand X; only the last matches the new row on both yacht and brand.
            db.Execute("scheduleClient", "INSERT INTO [ProjectLink] ([SchedulerID], [WeightID]) VALUES (@p0, 7)", alpha);
            const string insert = "INSERT INTO [WeightInfo] ([YachtID], [Weight], [LCG], [TCG], [VCG], [Item], [Brand], [Status]) VALUES (@p0, 0, 0, 0, 0, 'Pump', @p1, 'Accepted')";
            Add("analytics", insert, 8, "X");
            Add("analytics", insert, 7, "Y");
            int accepted = Add("analytics", insert, 7, "X");
            // The row is saved with no duplicate, and the item count stays at 3 because the row is
            // linked to the matching item.
            Assert.Equal((0, "", 1), repoEquipment.projectEquipmentUpdateRecs(new List<ProjectEquipment> { new ProjectEquipment { EquipmentID = pump, ProjectID = alpha } }));
            Assert.Equal(3, Count("analytics", "[WeightInfo]"));
            Assert.Equal(accepted, repoEquipment.GetLinkedWeightIds(new List<int> { repoEquipment.GetProjectEquipmentByEquipmentID(pump, alpha).ID }).Values.Single());
        }

        [Fact]
        public void EditingOneOfTwoRowsOfAnEquipmentUnderOtherPoseNumbersIsSaved()
        {
            // Two rows of the same pump on one project differ only in PoseNumber; the edit of the
            // P2 row must not count as a duplicate of the P1 row, and only its quantity changes.
            const string insert = "INSERT INTO [ProjectEquipment] ([EquipmentID], [ProjectID], [Quantity], [HasDrawing], [IsOrdered], [PoseNumber]) VALUES (@p0, @p1, 1, 0, 0, @p2)";
            Add("scheduleClient", insert, pump, alpha, "P1");
            int second = Add("scheduleClient", insert, pump, alpha, "P2");
            Assert.Equal((0, "", 1), repoEquipment.projectEquipmentUpdateRecs(new List<ProjectEquipment> { new ProjectEquipment { ID = second, EquipmentID = pump, ProjectID = alpha, PoseNumber = "P2", Quantity = 4 } }));
            Assert.Equal(new[] { 1, 4 }, repoEquipment.getAllProjectEquipmentByProjectId(alpha).OrderBy(r => r.ID).Select(r => r.Quantity));
        }

        [Fact]
        public void NewRowsOfAnUnlinkedProjectStayInTheScheduler()
        {
            // Without a ProjectLink for Alpha, the saved row creates neither an analytics item nor
            // an EquipmentLink.
            Assert.Equal((0, "", 1), repoEquipment.projectEquipmentUpdateRecs(new List<ProjectEquipment> { new ProjectEquipment { EquipmentID = pump, ProjectID = alpha } }));
            Assert.Equal(0, Count("analytics", "[WeightInfo]"));
            Assert.Equal(0, Count("scheduleClient", "[EquipmentLink]"));
        }

        [Fact]
        public void AnAnalyticsOutageNeverBlocksTheSchedulerSide()
        {
            // The existing row is linked to weight 3, Alpha to yacht 7, and a Fan catalog item is
            // added before the analytics file is replaced by a directory.
            int row = Row(alpha, pump);
            Link(row, 3);
            db.Execute("scheduleClient", "INSERT INTO [ProjectLink] ([SchedulerID], [WeightID]) VALUES (@p0, 7)", alpha);
            int fan = Add("scheduleClient", "INSERT INTO [Equipment] ([EquipmentSystemID], [CompanyID], [GeneralDescription]) VALUES (@p0, 1, 'Fan')", deck);
            AnalyticsOutage();

            // The failed push and the failed mirror are shown; the saved batch's own counts are returned.
            (int, string, int) saved = (-1, "", -1);
            // saved starts at (-1, "", -1), so the assertion below shows that the call returned
            // inside Dialogs.Answer, which clicks OK on each message box and collects its texts.
            var push = Dialogs.Answer("OK", () => saved = repoEquipment.projectEquipmentUpdateRecs(new List<ProjectEquipment> { new ProjectEquipment { EquipmentID = fan, ProjectID = alpha, Position = "Aft" } }));
            Assert.Equal((0, "", 1), saved);
            Assert.Contains(push, s => s.StartsWith("Scheduler item(s) saved, but the new item(s) could not be added to Analytics: "));
            // The new Fan row is kept but gets no link, so the only link is still the one seeded
            // above.
            Assert.Equal(1, Count("scheduleClient", "[EquipmentLink]"));
            var mirror = Dialogs.Answer("OK", () => repoEquipment.equipmentUpdateAndSync(new List<repoEquipment.EquipmentEditInfo> { new repoEquipment.EquipmentEditInfo { ProjectEquipmentId = row, Equipment = new Equipment { ID = pump, GeneralDescription = "Bilge pump" } } }));
            Assert.Contains(mirror, s => s.StartsWith("Equipment details saved, but the linked Analytics item(s) could not be updated: "));
            Assert.Equal("Bilge pump", repoEquipment.getEquipmentsById(pump).GeneralDescription);
            // These reads run outside Dialogs.Answer, so the outage has to give them an empty
            // result without a modal message, which would leave the test waiting.
            Assert.Empty(repoEquipment.GetLinkedWeightItemNames(new List<int> { 3 }));
            Assert.Empty(repoProjectLink.GetCompanyYachts());
            // With the analytics flag set the scheduler row is still deleted; the only row left is
            // the Fan row with Position Aft saved above.
            var seen = Dialogs.Answer("OK", () => repoEquipment.deleteProjectEquipmentRecords(new List<int> { row }, true));
            Assert.Contains(seen, s => s.StartsWith("Scheduler item(s) deleted, but the linked Analytics item(s) could not be removed: "));
            Assert.Equal("Aft", Assert.Single(repoEquipment.getAllProjectEquipment()).Position);
            (int, int) imported = (-1, -1);
            // An import with no systems or sub-categories and only the existing Fan saves the new
            // P2 row, giving (0, 1), and reports the failed push with the same text as a batch
            // save.
            var import = Dialogs.Answer("OK", () => imported = repoEquipment.excelImportAdd(new List<EquipmentSystem>(), new List<EquipmentSubCategory>(),
                new List<Equipment> { new Equipment { ID = fan } }, new List<ProjectEquipment> { new ProjectEquipment { EquipmentID = fan, ProjectID = alpha, PoseNumber = "P2" } }));
            Assert.Equal((0, 1), imported);
            Assert.Contains(import, s => s.StartsWith("Scheduler item(s) saved, but the new item(s) could not be added to Analytics: "));
        }

        [Fact]
        public void ProjectRowsAreDeletedWithTheirLinksAndOnRequestTheirAnalyticsItems()
        {
            // Three analytics items; two rows of the same pump on Alpha are linked to Winch and
            // Crane, and Davit stays unlinked for now.
            int winch = Item("Winch"), crane = Item("Crane"), davit = Item("Davit");
            int first = Row(alpha, pump), second = Row(alpha, pump);
            Link(first, winch);
            Link(second, crane);
            // GetLinkedWeightItemNames returns the names in the order of the ids it is given.
            Assert.Equal(new[] { "Winch", "Crane" }, repoEquipment.GetLinkedWeightItemNames(repoEquipment.GetLinkedWeightIds(new List<int> { first, second }).Values.ToList()));

            // Without the flag only the row and its link go, so Winch stays; with true the linked
            // Crane is removed from analytics as well.
            repoEquipment.deleteProjectEquipmentRecords(new List<int> { first });
            repoEquipment.deleteProjectEquipmentRecords(new List<int> { second }, true);
            Assert.Equal(0, Count("scheduleClient", "[EquipmentLink]"));
            Assert.Equal(new[] { "Winch", "Davit" }, new analyticsEntities().WeightInfo.Select(w => w.Item).ToList());

            // Project Beta gets its own pump row and a new Alpha row is linked to Davit; deleting
            // by project removes Alpha's rows and their links and keeps Beta's row.
            int beta = Add("scheduleClient", "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Beta', 1, 0)");
            int kept = Row(beta, pump);
            Link(Row(alpha, pump), davit);
            repoEquipment.deleteProjectEquipmentRecordsByProject(alpha);
            Assert.Equal(kept, Assert.Single(repoEquipment.getAllProjectEquipment()).ID);
            Assert.Equal(0, Count("scheduleClient", "[EquipmentLink]"));
        }

        [Fact]
        public void CatalogEditsAreSavedAndMirroredToTheLinkedAnalyticsItem()
        {
            // The pump's Alpha row is linked to an analytics Pump item of quantity 2, and
            // analytics has a sub-category 'FWD' that the edit's 'Fwd' matches without case.
            int row = Row(alpha, pump), weight = Item("Pump", 2);
            Link(row, weight);
            int fwd = Add("analytics", "INSERT INTO [SubCategory] ([Name]) VALUES ('FWD')");
            // The edit sets no system id, yet the saved pump below keeps Deck.
            var edit = new Equipment { ID = pump, GeneralDescription = "Bilge pump", Brand = "Y", Weight = "1.5" };
            repoEquipment.equipmentUpdateAndSync(new List<repoEquipment.EquipmentEditInfo>
            {
                new repoEquipment.EquipmentEditInfo { ProjectEquipmentId = row, CategoryName = "Deck", SubCategoryName = "Fwd", Equipment = edit }
            });

            var saved = repoEquipment.getEquipmentsById(pump);
            Assert.Equal(("Bilge pump", "Y", deck), (saved.GeneralDescription, saved.Brand, saved.EquipmentSystemID));
            var item = new analyticsEntities().WeightInfo.Find(weight);
            // The mirrored item takes the new name and brand, its category from CategoryName, its
            // sub-category by name, unit weight 1.5 from the weight text, and weight 2 × 1.5 = 3.0
            // from its own quantity.
            Assert.Equal(("Bilge pump", "Y", "Deck", fwd, 1.5, 3.0), (item.Item, item.Brand, item.Category, item.SubCategoryID.Value, item.UnitWeight.Value, item.Weight));
        }

        [Fact]
        public void AFailedCatalogSaveIsReportedAndNothingIsMirrored()
        {
            int row = Row(alpha, pump), weight = Item("Pump");
            Link(row, weight);
            // Dropping the Equipment table makes the catalog save fail; the message starts with
            // the fixed prefix and the linked item keeps its old name.
            db.Execute("scheduleClient", "DROP TABLE [Equipment]");
            var seen = Dialogs.Answer("OK", () => repoEquipment.equipmentUpdateAndSync(new List<repoEquipment.EquipmentEditInfo>
            {
                new repoEquipment.EquipmentEditInfo { ProjectEquipmentId = row, Equipment = new Equipment { ID = pump, GeneralDescription = "Bilge pump" } }
            }));
            Assert.Contains(seen, s => s.StartsWith("Equipment details could not be saved: "));
            Assert.Equal("Pump", new analyticsEntities().WeightInfo.Find(weight).Item);
        }

        [Fact]
        public void CatalogNamesAreComparedWithoutCaseOrRunsOfWhitespace()
        {
            // Trimmed and lower-cased, with the space after the slash dropped and the
            // tab-and-space run between words made one space; whitespace only and null both give
            // an empty string.
            Assert.Equal("glass/ports aft", repoEquipment.NormalizeCatalogName("  Glass/ Ports\t AFT "));
            Assert.Equal("", repoEquipment.NormalizeCatalogName(" \t"));
            Assert.Equal("", repoEquipment.NormalizeCatalogName(null));
        }

        [Fact]
        public void TheLinkedYachtsWeightItemsBecomeTheProjectsEquipment()
        {
            // Without a ProjectLink the pull returns false and adds nothing; with a link but no
            // items it returns true with zero counts.
            Assert.Equal((false, 0, 0), repoEquipment.bringEquipmentFromAnalytics(alpha));
            db.Execute("scheduleClient", "INSERT INTO [ProjectLink] ([SchedulerID], [WeightID]) VALUES (@p0, 7)", alpha);
            Assert.Equal((true, 0, 0), repoEquipment.bringEquipmentFromAnalytics(alpha));

            int deckCategory = Add("analytics", "INSERT INTO [Category] ([Name]) VALUES ('deck')");
            int aft = Add("analytics", "INSERT INTO [SubCategory] ([Name]) VALUES ('Aft')");
            // Adds a weight item on yacht 7; the values are weight, category text, category id,
            // sub-category id, item, brand, unit weight, quantity and location.
            const string insert = "INSERT INTO [WeightInfo] ([YachtID], [Weight], [LCG], [TCG], [VCG], [Category], [CategoryID], [SubCategoryID], [Item], [Brand], [UnitWeight], [Quantity], [Location]) VALUES (7, @p0, 0, 0, 0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8)";
            // The two Window items differ only in case and spacing of their category texts and
            // share one new system, named from the first spelling plus ' (Analytics)'; the pump
            // item has no category text but a category id naming 'deck', so it goes to the
            // existing Deck and matches the catalog Pump; the Cleat has no category at all.
            db.Execute("analytics", insert, 9.0, "Glass/ Ports", null, aft, "Window", "B", 2.5, 0, "Bow");
            db.Execute("analytics", insert, 9.0, "Glass/  ports", null, aft, "Window", "B", null, 3, "Bow");
            db.Execute("analytics", insert, 4.0, "", deckCategory, null, " pump", "x ", null, 2, "Aft");
            db.Execute("analytics", insert, 1.0, null, null, null, "Cleat", "", null, null, "Aft");

            // The pull returns true with the counts 2 and 3, and the systems are then listed in
            // name order.
            Assert.Equal((true, 2, 3), repoEquipment.bringEquipmentFromAnalytics(alpha));
            Assert.Equal(new[] { "Deck", "Glass/ Ports (Analytics)", "Uncategorized (Analytics)" }, repoEquipment.getAllEquipmentSystem().Select(s => s.Name));
            var window = repoEquipment.getAllEquipments().Single(e => e.GeneralDescription == "Window");
            // The new Window takes its weight text from the first item's unit weight 2.5 and its
            // sub-category from the analytics 'Aft'.
            Assert.Equal(("2.5", "Imported from ValvivelAnalytics", "Aft"), (window.Weight, window.Notes, repoEquipment.getAllSubCategory().Single(s => s.ID == window.EquipmentSubCategoryID).Name));
            var rows = repoEquipment.getAllProjectEquipmentByProjectId(alpha).OrderBy(r => r.ID).ToList();
            Assert.Equal(new[] { window.ID, pump }, rows.Take(2).Select(r => r.EquipmentID));
            // The quantities end as 1, 2 and 1; the Window row has 1 although its two items hold 0
            // and 3.
            Assert.Equal(new[] { 1, 2, 1 }, rows.Select(r => r.Quantity));
            Assert.All(rows, r => Assert.Equal("Analytics", r.Source));

            // A second pull adds nothing, not even a system.
            Assert.Equal((true, 0, 0), repoEquipment.bringEquipmentFromAnalytics(alpha));
            // The system count stays at three after the repeated pull.
            Assert.Equal(3, repoEquipment.getAllEquipmentSystem().Count);
        }

        [Fact]
        public void ProjectsAreLinkedToTheYachtsOfTheAnalyticsDatabase()
        {
            // Beta belongs to company 1 and Gamma to company 2; the two yachts are saved in
            // analytics first, so their ids are known.
            int beta = Add("scheduleClient", "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Beta', 1, 0)");
            int gamma = Add("scheduleClient", "INSERT INTO [Project] ([Name], [CompanyID], [IsComplete]) VALUES ('Gamma', 2, 0)");
            var yachts = new[] { new Yacht { Name = "Zeta" }, new Yacht { Name = "Eta" } };
            using (var analytics = new analyticsEntities()) { analytics.Yacht.AddRange(yachts); analytics.SaveChanges(); }
            int zeta = yachts[0].ID, eta = yachts[1].ID;
            // Only company-1 projects are listed, and the yachts come back ordered by name.
            Assert.Equal(new[] { "Alpha", "Beta" }, repoProjectLink.GetCompanyProjects().Select(p => p.Name));
            Assert.Equal(new[] { (eta, "Eta"), (zeta, "Zeta") }, repoProjectLink.GetCompanyYachts().Select(y => (y.ID, y.Name)));

            // Upserting a second yacht for Alpha changes the same link row instead of adding one.
            int id = repoProjectLink.UpsertLink(alpha, zeta).ID;
            Assert.Equal(id, repoProjectLink.UpsertLink(alpha, eta).ID);
            Assert.Equal(eta, repoProjectLink.GetLinkForProject(alpha).WeightID);
            // Beta gets two links and Gamma one; the company's link list holds Alpha once and Beta
            // twice and leaves out Gamma.
            db.Execute("scheduleClient", "INSERT INTO [ProjectLink] ([SchedulerID], [WeightID]) VALUES (@p0, 1), (@p0, 2), (@p1, 3)", beta, gamma);
            Assert.Equal(new[] { alpha, beta, beta }, repoProjectLink.GetCompanyLinks().Select(l => l.SchedulerID.Value).OrderBy(i => i));

            // Removing Beta's link deletes both of its rows, leaving the rows of Alpha and Gamma.
            repoProjectLink.RemoveLink(beta);
            Assert.Null(repoProjectLink.GetLinkForProject(beta));
            Assert.Equal(2, Count("scheduleClient", "[ProjectLink]"));
        }
    }
}
