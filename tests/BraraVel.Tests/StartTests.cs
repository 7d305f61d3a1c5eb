/*
 * Tests start-up checks, message dialogs and the theme. StartTests runs against a fresh database
 * for each test and covers licence activation, the stored Version parameter checked against the
 * assembly version, plugin updates read from the general database, and the installed-version stamp
 * file. DialogTests and ThemeTests need no database and work on static WinForms state. Calls that
 * raise dialogs run through Dialogs.Answer with the button to press, and the tests assert on the
 * texts it returns.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using BraraVel.Logic;
using BraraVel.Logic.Handlers;
using Xunit;

namespace BraraVel.Tests
{
    [Trait(TestDatabase.Trait, "sqlite")]
    public class StartTests : IDisposable
    {
        private readonly TestDatabase db = new TestDatabase();

        public void Dispose() { db.Dispose(); }

        private string storedVersion()
        {
            return (string)db.Scalar("scheduleClient", "SELECT [Value] FROM [Params] WHERE [Name] = 'Version'");
        }

        [Fact]
        public void WithoutALicenceFileTheActivationWindowShowsTheUIDAndRefusesABogusString()
        {
            // With no licence file the activation window opens and is given "bogus" as the licence
            // string. The string is refused, so checkLicense returns false.
            var seen = Dialogs.Answer("OK", () => Assert.False(csStartupConfig.checkLicense()), "bogus");
            Assert.Contains("Your copy of this application is not activated", seen);
            Assert.Contains(Environment.MachineName, seen);
            Assert.Contains("This license string is not valid for this UID!", seen);
            // A refused string must not leave a licence file behind.
            Assert.False(File.Exists(View.Forms.FormLicenseInfoControl.LicenseFile));
        }

        [Fact]
        public void ControlVersionRaisesAnOlderStoredVersion()
        {
            // Stores a version older than the assembly's.
            db.Execute("scheduleClient", "UPDATE [Params] SET [Value] = '0.99.0.0' WHERE [Name] = 'Version'");
            csStartupConfig.controlVersion();
            // The stored value is raised to the running assembly's version.
            Assert.Equal(csMethods.getAssemblyVersion(), storedVersion());
        }

        [Fact]
        public void ControlVersionAsksForAnUpdateWhenTheStoredVersionIsNewer()
        {
            db.Execute("scheduleClient", "UPDATE [Params] SET [Value] = '9.0.0.0' WHERE [Name] = 'Version'");
            var seen = Dialogs.Answer("OK", csStartupConfig.controlVersion);
            Assert.Contains("Please update ValvivelScheduler from server!", seen);
            // A newer stored version is left as it is.
            Assert.Equal("9.0.0.0", storedVersion());
        }

        [Fact]
        public void ControlVersionOffChangesNothing()
        {
            // A doControl value of 0 turns the check off, so even an older stored version stays.
            db.Execute("scheduleClient", "UPDATE [Params] SET [Value] = '0' WHERE [Name] = 'doControl'");
            db.Execute("scheduleClient", "UPDATE [Params] SET [Value] = '0.9.0.0' WHERE [Name] = 'Version'");
            csStartupConfig.controlVersion();
            Assert.Equal("0.9.0.0", storedVersion());
        }

        [Fact]
        public void PluginUpdateIsTheNewestNewerSchedulerRelease()
        {
            // Three scheduler numbers in different formats, plus a newer number under another
            // plugin that must be ignored.
            foreach (var row in new[] { ("scheduler", "2026.06.26.1500"), ("scheduler", "v2026.7.1"), ("scheduler", "25.01.01"), ("weights", "2030.01.01") })
                db.Execute("general", "INSERT INTO [Version] ([Plugin], [Number]) VALUES (@p0, @p1)", row.Item1, row.Item2);

            // v2026.7.1 reads as 1 July 2026, which is newer than 26 June 2026. 25.01.01 reads as
            // 2025 and is older.
            Assert.Equal("v2026.7.1", csStartupConfig.getAvailablePluginUpdate("2026.06.26.1500").Number);
            bool failed;
            // The current version is already the newest release, so there is no update and no
            // failure.
            Assert.Null(csStartupConfig.getAvailablePluginUpdate("v2026.7.1", out failed));
            Assert.False(failed);
        }

        [Fact]
        public void PluginUpdateCheckFailsWhenTheGeneralDatabaseCantBeOpened()
        {
            // Points |DataDirectory| at a folder that does not exist, so the general database
            // cannot be opened. The next test's TestDatabase sets it back.
            AppDomain.CurrentDomain.SetData("DataDirectory", Path.Combine(db.Folder, "missing", "folder"));
            bool failed;
            Assert.Null(csStartupConfig.getAvailablePluginUpdate("2026.06.26.1500", out failed));
            Assert.True(failed);
        }

        [Fact]
        public void PluginDatesThatCantBeReadAreMinValue()
        {
            // Text that cannot be read falls back to DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, csStartupConfig.parsePluginDate("next week"));
            // A leading v is accepted, and a two-digit year gets 2000 added, so v25.1.1 is 1
            // January 2025.
            Assert.Equal(new DateTime(2025, 1, 1), csStartupConfig.parsePluginDate("v25.1.1"));
        }

        [Fact]
        public void InstalledVersionPrefersANewerBuildStamp()
        {
            string file = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "ValvivelScheduler", "installedversion.txt");
            // Keeps any stamp file already on this machine so the finally block can put it back.
            string kept = File.Exists(file) ? File.ReadAllText(file) : null;
            try
            {
                csAppConfig.SetInstalledVersion("2000.01.01.0000");
                // A stored stamp older than the assembly file's last write time is ignored in
                // favour of that time, formatted as yyyy.MM.dd.HHmm.
                Assert.Equal(File.GetLastWriteTime(typeof(csAppConfig).Assembly.Location).ToString("yyyy.MM.dd.HHmm"), csAppConfig.GetInstalledVersion());
                csAppConfig.SetInstalledVersion("2999.01.01.0000");
                // A newer stamp is written to the file as given and is then reported.
                Assert.Equal("2999.01.01.0000", File.ReadAllText(file));
                Assert.Equal("2999.01.01.0000", csAppConfig.GetInstalledVersion());
            }
            finally
            {
                if (kept != null) File.WriteAllText(file, kept); else File.Delete(file);
            }
        }
    }

    public class DialogTests
    {
        [Fact]
        public void MessagesShowThroughTheAppMessageBoxOverTheBackdrop()
        {
            int backdrops = 0;
            var watch = new Timer { Interval = 20 };
            // The WinForms timer ticks on the UI thread, which a modal dialog keeps pumping, so it
            // can count the backdrop while a message is open.
            watch.Tick += (s, e) => { foreach (Form f in Application.OpenForms) if (f is View.Forms.DialogBackdrop) backdrops++; };
            watch.Start();
            var plain = Dialogs.Answer("OK", () => csLogHandler.msb("Saved."));
            var alert = Dialogs.Answer("OK", () => csLogHandler.msb("Check the dates.", true));
            watch.Stop();
            // The first text seen is the window caption.
            Assert.Equal("ValvivelScheduler", plain[0]);
            Assert.Contains("Saved.", plain);
            Assert.Contains("Check the dates.", alert);
            Assert.True(backdrops > 0);
            // Once both dialogs have closed, no backdrop form may remain open.
            foreach (Form f in Application.OpenForms)
                Assert.IsNotType<View.Forms.DialogBackdrop>(f);
        }

        [Fact]
        public void AskReturnsTheButtonAnswered()
        {
            DialogResult answer = DialogResult.None;
            // ask returns the DialogResult of the button that was pressed.
            Dialogs.Answer("No", () => answer = csLogHandler.ask("Delete the phase?"));
            Assert.Equal(DialogResult.No, answer);
            Dialogs.Answer("Yes", () => answer = csLogHandler.ask("Delete the phase?"));
            Assert.Equal(DialogResult.Yes, answer);
        }
    }

    public class ThemeTests
    {
        [Fact]
        public void SetModeSwitchesThePaletteAndRaisesThemeChangedOncePerChange()
        {
            int raised = 0;
            EventHandler count = (s, e) => raised++;
            // Sets a known starting mode before subscribing, so this call is not counted.
            AppTheme.SetMode(true);
            Color light = AppTheme.PageBg;
            AppTheme.ThemeChanged += count;
            try
            {
                AppTheme.SetMode(false);
                // Setting the mode it already has raises no event.
                AppTheme.SetMode(false);
                Assert.Equal(1, raised);
                Assert.NotEqual(light, AppTheme.PageBg);
                AppTheme.SetMode(true);
                Assert.Equal(2, raised);
                Assert.Equal(light, AppTheme.PageBg);
            }
            finally
            {
                // ThemeChanged is static, so the handler is removed to stop it counting in other
                // tests.
                AppTheme.ThemeChanged -= count;
            }
        }
    }
}
