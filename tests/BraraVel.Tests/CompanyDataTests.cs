using System;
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
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('SpecialDays', 1, '2026-12-16|F|Closed')");
            db.Execute("scheduleClient", "INSERT INTO [CompanySetting] ([Name], [CompanyID], [ValueString]) VALUES ('SpecialDays', 1, '2026-12-17|H|Eve')");
            using (var panel = new FormMainPanel())
            {
                panel.Show();
                Assert.Equal(8, csAppConfig.WorkHoursPerDay);
                Assert.True(csAppConfig.DurationInHours);
                DateTime full = new DateTime(2026, 12, 16), half = new DateTime(2026, 12, 17), saturday = new DateTime(2026, 12, 19), monday = new DateTime(2026, 12, 14);
                Assert.True(csAppConfig.IsSpecialDay(full) && csAppConfig.IsNonWorkingDay(full) && !csAppConfig.IsHalfDay(full));
                Assert.True(csAppConfig.IsHalfDay(half) && !csAppConfig.IsNonWorkingDay(half));
                Assert.Equal(4, csAppConfig.ExpectedHoursForDay(half));
                Assert.Equal(0, csAppConfig.ExpectedHoursForDay(full));
                Assert.True(csAppConfig.IsNonWorkingDay(saturday) && !csAppConfig.IsSpecialDay(saturday));
                Assert.Equal(0, csAppConfig.ExpectedHoursForDay(saturday));
                Assert.Equal(8, csAppConfig.ExpectedHoursForDay(monday));
                panel.Close();
            }
        }
    }
}
