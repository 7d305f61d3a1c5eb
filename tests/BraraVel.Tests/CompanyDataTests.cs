/*
 * Tests the company settings storage and the calendar logic built on it. MainPanelSettingsTests
 * seeds CompanySetting rows with db.Execute and checks that showing FormMainPanel loads them into
 * csAppConfig. CompanySettingsTests covers the get, update and replace methods of
 * repoCompanySetting and the company logo in repoSerialized. AppConfigTests and SpecialDaysTests
 * need no database: they test duration conversion, the reflection lookup of settings, and the text
 * formats of special days, which ParseLines reads back. HierarchyTests builds a graph of masters
 * and children from four users with fixed ids and checks the rule for the masters' latest approval
 * date.
 */
using System;
using System.Linq;
using BraraVel.DataAccessLayer;
using BraraVel.Logic;
using BraraVel.Logic.Enums;
using BraraVel.View;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class MainPanelSettingsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() { db.Dispose(); }

        [Fact]
        public void OpeningTheMainPanelLoadsTheCompanySettings()
        {
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('CompanyHours', 1, '8')");
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueBool]) VALUES ('ShowDurationInHours', 1, 1)");
            // Special days are stored one row each as date, kind letter and name, separated by
            // pipes; F marks a full day and H a half day.
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('SpecialDays', 1, '2026-12-16|F|Closed')");
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('SpecialDays', 1, '2026-12-17|H|Eve')");
            using (var panel = new FormMainPanel())
            {
                panel.Show();
                Assert.Equal(8, csAppConfig.WorkHoursPerDay);
                Assert.True(csAppConfig.DurationInHours);
                // full and half are the two stored special days. saturday is an ordinary weekend
                // day and monday an ordinary working day.
                DateTime full = new DateTime(2026, 12, 16), half = new DateTime(2026, 12, 17), saturday = new DateTime(2026, 12, 19), monday = new DateTime(2026, 12, 14);
                Assert.True(csAppConfig.IsSpecialDay(full) && csAppConfig.IsNonWorkingDay(full) && !csAppConfig.IsHalfDay(full));
                Assert.True(csAppConfig.IsHalfDay(half) && !csAppConfig.IsNonWorkingDay(half));
                // A half day is expected to count half of the 8 company hours, so 4.
                Assert.Equal(4, csAppConfig.ExpectedHoursForDay(half));
                Assert.Equal(0, csAppConfig.ExpectedHoursForDay(full));
                // Weekend days are non-working without being special days.
                Assert.True(csAppConfig.IsNonWorkingDay(saturday) && !csAppConfig.IsSpecialDay(saturday));
                Assert.Equal(0, csAppConfig.ExpectedHoursForDay(saturday));
                Assert.Equal(8, csAppConfig.ExpectedHoursForDay(monday));
                panel.Close();
            }
        }
    }

    [Trait(TestDatabase.Trait, "sqlite")]
    public class CompanySettingsTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() { db.Dispose(); }

        /// <summary>
        /// Counts the rows for one name and company, so the tests can show that reads and updates
        /// add no second row.
        /// </summary>
        private long rows(string name, int company)
        {
            return (long)db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [CompanySetting] WHERE [Name] = @p0 AND [CompanyID] = @p1", name, company);
        }

        [Fact]
        public void MissingBoolSettingIsStoredWithTheAppDefaultAndReturned()
        {
            var name = csEnum.CompanySettingsName.DepartmentIsVisibleForAssignments;
            csAppConfig.DepartmentIsVisibleForAssignments = true;
            // With no row stored, the read saves the current app default as ValueBool and returns
            // it.
            Assert.True(repoCompanySetting.getCompanySetting(name, 1));
            Assert.Equal(true, db.Scalar("scheduleClient", "SELECT [ValueBool] FROM [CompanySetting] WHERE [Name] = @p0", name.ToString()));

            csAppConfig.DepartmentIsVisibleForAssignments = false;
            // Once a row exists, a change to the app default no longer changes the result.
            Assert.True(repoCompanySetting.getCompanySetting(name, 1));
            repoCompanySetting.updateCompanySettings(name, 1, false);
            repoCompanySetting.updateCompanySettings(name, 2, true);
            // Each company keeps its own row, so the update for company 2 leaves company 1 at
            // false.
            Assert.False(repoCompanySetting.getCompanySetting(name, 1));
            Assert.True(repoCompanySetting.getCompanySetting(name, 2));
            Assert.Equal(1L, rows(name.ToString(), 1));
        }

        [Fact]
        public void BoolSettingRowWithoutAValueThrows()
        {
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('ResourceIsVisible', 1, 'x')");
            // A row that holds only ValueString makes the bool read throw
            // InvalidOperationException.
            Assert.Throws<InvalidOperationException>(() => repoCompanySetting.getCompanySetting(csEnum.CompanySettingsName.ResourceIsVisible, 1));
        }

        [Fact]
        public void StringSettingTakesItsDefaultOnceAndKeepsAStoredString()
        {
            var hours = csEnum.CompanySettingsName.CompanyHours;
            // The first read stores the default it is given. Later defaults, such as "7", are
            // ignored.
            Assert.Equal("9", repoCompanySetting.getCompanySettingString(hours, 1, "9"));
            Assert.Equal("9", repoCompanySetting.getCompanySettingString(hours, 1, "7"));
            repoCompanySetting.updateCompanySettingsString(hours, 1, "7.5");
            Assert.Equal("7.5", repoCompanySetting.getCompanySettingString(hours, 1, "9"));
            Assert.Equal(1L, rows("CompanyHours", 1));

            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueBool]) VALUES ('CompanyHours', 2, 1)");
            // A row with only ValueBool gives back the passed default, and still no second row is
            // added for that company.
            Assert.Equal("8", repoCompanySetting.getCompanySettingString(hours, 2, "8"));
            Assert.Equal(1L, rows("CompanyHours", 2));
            // An update for a company with no row creates one.
            repoCompanySetting.updateCompanySettingsString(hours, 3, "6");
            Assert.Equal("6", repoCompanySetting.getCompanySettingString(hours, 3, "9"));
        }

        [Fact]
        public void StringListIsReplacedAsAWhole()
        {
            var days = csEnum.CompanySettingsName.SpecialDays;
            repoCompanySetting.replaceCompanySettingStrings(days, 2, new[] { "2026-01-01|F|" });
            repoCompanySetting.replaceCompanySettingStrings(days, 1, new[] { "a", "b" });
            repoCompanySetting.replaceCompanySettingStrings(days, 1, new[] { "c", "d" });
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueBool]) VALUES ('SpecialDays', 1, 0)");
            // Each replace drops the company's earlier strings. A row with only ValueBool is left
            // out of the list, and since the order is not given, the result is sorted first.
            Assert.Equal(new[] { "c", "d" }, repoCompanySetting.getCompanySettingStringList(days, 1).OrderBy(s => s));

            // Passing null removes every row of company 1 and leaves company 2's list as it was.
            repoCompanySetting.replaceCompanySettingStrings(days, 1, null);
            Assert.Empty(repoCompanySetting.getCompanySettingStringList(days, 1));
            Assert.Equal(0L, rows("SpecialDays", 1));
            Assert.Equal(new[] { "2026-01-01|F|" }, repoCompanySetting.getCompanySettingStringList(days, 2));
        }

        [Fact]
        public void LogoIsSavedReplacedAndReadBack()
        {
            repoSerialized.SaveOrUpdateCompanyLogo(1, new byte[] { 1, 2, 3 });
            repoSerialized.SaveOrUpdateCompanyLogo(1, new byte[] { 4, 5 });
            // The second save replaces the first, so only one row remains, and a company without a
            // logo gives null.
            Assert.Equal(new byte[] { 4, 5 }, repoSerialized.GetCompanyLogo(1).Data);
            Assert.Equal(1L, db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [Serialized]"));
            Assert.Null(repoSerialized.GetCompanyLogo(2));
        }
    }

    public class AppConfigTests
    {
        [Fact]
        public void DurationsConvertBetweenDisplayedHoursAndStoredDaysWithANineHourFallback()
        {
            csAppConfig.ShowDurationInHours = true;
            csAppConfig.companyDayWorkHour = 0;
            // A company day of 0 hours falls back to 9. So 18 displayed hours are stored as 2
            // days, and 2 stored days show as 18 hours.
            Assert.Equal(9, csAppConfig.WorkHoursPerDay);
            Assert.Equal(2, csAppConfig.DisplayToDbEstimatedDuration(18));
            Assert.Equal(18, csAppConfig.DbToDisplayEstimatedDuration(2));
            csAppConfig.companyDayWorkHour = 8;
            // At 8 hours a day, 16 hours are stored as 2 days. With hours display off, values pass
            // through unchanged.
            Assert.Equal(2, csAppConfig.DisplayToDbEstimatedDuration(16));
            csAppConfig.ShowDurationInHours = false;
            Assert.Equal(16, csAppConfig.DisplayToDbEstimatedDuration(16));
            Assert.Equal(2, csAppConfig.DbToDisplayEstimatedDuration(2));
            // Sets the static back to 0, the value the other tests here start from.
            csAppConfig.companyDayWorkHour = 0;
        }

        [Fact]
        public void GetPropValueReadsOnlyPublicStaticProperties()
        {
            csAppConfig.ResourceIsVisible = true;
            Assert.Equal(true, csAppConfig.GetPropValue("ResourceIsVisible"));
            // Assert.Throws matches the exact type, so CompanyID must throw a plain Exception,
            // just as an unknown name does.
            Assert.Throws<Exception>(() => csAppConfig.GetPropValue("CompanyID"));
            Assert.Throws<Exception>(() => csAppConfig.GetPropValue("NoSuchSetting"));
            csAppConfig.ResourceIsVisible = false;
        }
    }

    public class SpecialDaysTests
    {
        [Fact]
        public void ParseReadsJsonOrElseTheLegacyList()
        {
            // Entries have d for the date, n for the name and h for the half-day flag. The entry
            // without a date and the one whose month lacks its leading zero are dropped. The later
            // entry for a repeated date replaces the earlier one, half-day flag included.
            var json = csSpecialDays.Parse("[{\"d\":\"2026-12-31\",\"n\":\"Eve\",\"h\":true},{\"n\":\"no date\"},{\"d\":\"2026-1-5\"},{\"d\":\"2026-12-31\",\"n\":\"Later\"}]");
            Assert.Single(json);
            Assert.Equal("Later", json[new DateTime(2026, 12, 31)].Name);
            Assert.False(json[new DateTime(2026, 12, 31)].IsHalfDay);

            // The list format takes semicolons or commas and trims spaces, skips "bad", and gives
            // each date no name and a full day.
            var legacy = csSpecialDays.Parse(" 2026-01-01; 2026-04-23,bad ,2026-05-01 ");
            Assert.Equal(new[] { new DateTime(2026, 1, 1), new DateTime(2026, 4, 23), new DateTime(2026, 5, 1) }, legacy.Keys.OrderBy(d => d));
            Assert.All(legacy.Values, d => Assert.True(d.Name == null && !d.IsHalfDay));
            // Input that starts like JSON but does not parse yields no days instead of being read
            // as a list.
            Assert.Empty(csSpecialDays.Parse("[{\"d\":\"2026-01-01\""));
            Assert.Empty(csSpecialDays.Parse("  "));
        }

        [Fact]
        public void ParseLinesReadsOneRowPerDayLaterRowsWinning()
        {
            // A semicolon starts a new day, while pipes after the second one stay in the name. X
            // is not a half-day mark, and the null line is skipped. The later line for the first
            // date replaces its H entry. The comma-separated line adds no days, so the count is
            // five.
            var map = csSpecialDays.ParseLines(new[]
            {
                "2026-03-19|h|Arife", "2026-03-20|F|Bayram | first;2026-03-21|X", "2026-03-22",
                "[{\"d\":\"2026-03-23\",\"h\":true}]", null, "2026-03-19|F|", "2026-03-24,2026-03-25"
            });
            Assert.Equal(5, map.Count);
            Assert.True(map[new DateTime(2026, 3, 19)].Name == null && !map[new DateTime(2026, 3, 19)].IsHalfDay);
            Assert.Equal("Bayram | first", map[new DateTime(2026, 3, 20)].Name);
            Assert.False(map[new DateTime(2026, 3, 21)].IsHalfDay);
            Assert.True(map.ContainsKey(new DateTime(2026, 3, 22)));
            Assert.True(map[new DateTime(2026, 3, 23)].IsHalfDay);
            Assert.Empty(csSpecialDays.ParseLines(null));
        }

        [Fact]
        public void SerializeWritesSortedLinesOfAtMostOneHundredCharacters()
        {
            var days = new[]
            {
                new csSpecialDay(new DateTime(2026, 5, 1), "first", false),
                new csSpecialDay(new DateTime(2026, 1, 1), "a|b;c", true),
                new csSpecialDay(new DateTime(2026, 5, 1), new string('x', 120), false),
                null
            };
            // Lines come sorted by date. Pipes and semicolons in names become spaces, and the null
            // entry is dropped. For the repeated date the later entry wins and is cut to 100
            // characters.
            var lines = csSpecialDays.SerializeLines(days);
            Assert.Equal("2026-01-01|H|a b c", lines[0]);
            Assert.Equal(100, lines[1].Length);
            Assert.StartsWith("2026-05-01|F|xxx", lines[1]);
            Assert.Equal(2, lines.Count);

            // Unlike SerializeLines, Serialize keeps the name's pipe and semicolon on the round
            // trip through Parse.
            var back = csSpecialDays.Parse(csSpecialDays.Serialize(days));
            Assert.Equal(2, back.Count);
            Assert.True(back[new DateTime(2026, 1, 1)].IsHalfDay);
            Assert.Equal("a|b;c", back[new DateTime(2026, 1, 1)].Name);
        }

        [Fact]
        public void TurkishHolidaysHaveTheBayramEvesAsHalfDays()
        {
            // Seventeen days for that year. The eves before each bayram, and the day before the
            // one checked as a full day, are half days.
            var days = csSpecialDays.TurkishOfficialHolidays(2026).ToDictionary(d => d.Date);
            Assert.Equal(17, days.Count);
            Assert.True(days[new DateTime(2026, 10, 28)].IsHalfDay);
            Assert.False(days[new DateTime(2026, 10, 29)].IsHalfDay);
            Assert.Equal("Ramazan Bayramı Arifesi", days[new DateTime(2026, 3, 19)].Name);
            Assert.True(days[new DateTime(2026, 3, 19)].IsHalfDay);
            Assert.Equal("Ramazan Bayramı (3. gün)", days[new DateTime(2026, 3, 22)].Name);
            Assert.True(days[new DateTime(2026, 5, 26)].IsHalfDay);
            Assert.Equal("Kurban Bayramı (4. gün)", days[new DateTime(2026, 5, 30)].Name);
        }
    }

    [Trait(TestDatabase.Trait, "sqlite")]
    public class HierarchyTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public HierarchyTests()
        {
            // Four users with fixed ids 1 to 4, all in company 1, which the relation tests refer
            // to by id.
            foreach (var user in new[] { (1, "Ada", "DesignManager"), (2, "Berk", "TeamLeader"), (3, "Can", "Engineer"), (4, "Deniz", "TeamLeader") })
                db.Execute("scheduleClient", "INSERT INTO [User] ([ID], [Name], [Status], [CompanyID]) VALUES (@p0, @p1, @p2, 1)", user.Item1, user.Item2, user.Item3);
        }

        public void Dispose() { db.Dispose(); }

        [Fact]
        public void AddingAPairTwiceReportsAlreadyExist()
        {
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoHierarchy.addNew(1, 2));
            Assert.Equal(csEnum.DatabaseRecordCreateResult.AlreadyExist, repoHierarchy.addNew(1, 2));
            // Pairs are ordered, so the reverse pair counts as new and two rows result.
            Assert.Equal(csEnum.DatabaseRecordCreateResult.Successful, repoHierarchy.addNew(2, 1));
            Assert.Equal(2L, db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [Hiearchy]"));
        }

        [Fact]
        public void ChildrenAreFoundAtEveryDepthWithoutLoopingOnACycle()
        {
            repoHierarchy.addNew(1, 2);
            repoHierarchy.addNew(2, 3);
            repoHierarchy.addNew(3, 1);
            repoHierarchy.addNew(4, 3);
            // The links form the cycle 1, 2, 3, 1, with 4 also above 3. Walking down from 1 finds
            // 2, then 3, then 1 again, and stops there. User 4 is never reached, being a master of
            // 3 and not a child. Every row reports the starting user as its master.
            var all = repoHierarchy.getChildUsers(1);
            Assert.Equal(new[] { "Berk", "Can", "Ada" }, all.Select(r => r.ChildName));
            Assert.All(all, r => Assert.Equal(1, r.MasterID));
            Assert.Equal("Engineer", all[1].ChildStatus);

            // The one-level lookup returns only the direct child.
            var one = Assert.Single(repoHierarchy.getOneLevelChildUsers(2));
            Assert.True(one.ChildID == 3 && one.MasterID == 2 && one.ChildName == "Can");
        }

        [Fact]
        public void MastersAreTheDirectOnesAndRelationsDelete()
        {
            repoHierarchy.addNew(1, 2);
            repoHierarchy.addNew(2, 3);
            repoHierarchy.addNew(4, 3);
            // Only the direct masters of 3 are returned, not user 1 above them.
            Assert.Equal(new[] { "Berk", "Deniz" }, repoHierarchy.getMasterUsers(3).Select(u => u.Name).OrderBy(n => n));

            var ids = repoHierarchy.getOneLevelChildUsers(2).Concat(repoHierarchy.getOneLevelChildUsers(4)).Select(r => r.HierarchyID).ToList();
            // Deletes both links into 3, plus an id with no row. User 1 keeps only its link to 2.
            repoHierarchy.deleteRecords(ids.Concat(new[] { 99 }).ToList());
            Assert.Empty(repoHierarchy.getMasterUsers(3));
            Assert.Single(repoHierarchy.getChildUsers(1));
        }

        [Fact]
        public void LatestApprovalDateOfTheMastersMovesOnlyForward()
        {
            repoHierarchy.addNew(1, 3);
            repoHierarchy.addNew(2, 3);
            // With no approval rows, getDate returns a fixed default date.
            Assert.Equal(new DateTime(1995, 6, 1), repoMasterApproveDate.getDate(repoHierarchy.getMasterUsers(3)));

            repoMasterApproveDate.update(1, new DateTime(2026, 3, 10));
            repoMasterApproveDate.update(1, new DateTime(2026, 3, 1));
            repoMasterApproveDate.update(2, new DateTime(2026, 2, 1));
            repoMasterApproveDate.update(4, new DateTime(2026, 4, 1));
            // update keeps the later date for each user, so user 1's second, earlier date is
            // ignored. User 4 is not a master of 3, so its later date does not count.
            Assert.Equal(new DateTime(2026, 3, 10), repoMasterApproveDate.getDate(repoHierarchy.getMasterUsers(3)));
            repoMasterApproveDate.update(2, new DateTime(2026, 3, 20));
            Assert.Equal(new DateTime(2026, 3, 20), repoMasterApproveDate.getDate(repoHierarchy.getMasterUsers(3)));
            // One row per updated user: 1, 2 and 4.
            Assert.Equal(3L, db.Scalar("scheduleClient", "SELECT COUNT(*) FROM [MasterApproveDate]"));
        }
    }
}
