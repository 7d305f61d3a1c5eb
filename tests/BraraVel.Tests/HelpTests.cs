/*
 * Tests the help window and the help content model. The window is a single shared instance read
 * from FormHelp's private static _instance field, and the Esc test expects that field to be null
 * again once the window closes. User input is simulated by calling the protected OnKeyDown,
 * OnMouseClick and ProcessCmdKey handlers through reflection. The viewer's private _topic and
 * _links fields are also read through reflection to see what is shown and where its links are
 * drawn. Content tests call csHelpContent and HelpTopicBuilder directly, with no window.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using BraraVel.Logic;
using BraraVel.Logic.Help;
using BraraVel.View;
using BraraVel.View.Help;
using Xunit;

namespace BraraVel.Tests
{
    /// <summary>
    /// The help window driven through its own controls and key handlers; every test leaves it closed.
    /// </summary>
    public class HelpWindowTests : IDisposable
    {
        /// <summary>
        /// One flag set covers non-public static and instance members, so it finds the static
        /// _instance field as well as the instance fields and protected handlers.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;

        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so closing here
        /// and in Dispose keeps a window left open by an earlier or failed test out of the next
        /// one.
        /// </summary>
        public HelpWindowTests() { Close(); }

        public void Dispose() { Close(); }

        /// <summary>
        /// Null-conditional because often no window is open.
        /// </summary>
        private static void Close() { Window?.Close(); }

        /// <summary>
        /// Null whenever no help window is open.
        /// </summary>
        private static FormHelp Window => (FormHelp)typeof(FormHelp).GetField("_instance", Hidden).GetValue(null);

        /// <summary>
        /// Single throws on zero or several matches, so a renamed button or an extra control of the
        /// same type fails the test. A null text matches on type alone.
        /// </summary>
        private static T Find<T>(string text = null) where T : Control =>
            Dialogs.All(Window).OfType<T>().Single(c => text == null || c.Text == text);

        /// <summary>The id of the topic the viewer shows.</summary>
        private static string Shown => ((HelpTopic)typeof(HelpContentView).GetField("_topic", Hidden).GetValue(Find<HelpContentView>())).Id;

        /// <summary>
        /// MethodInfo.Invoke dispatches virtually, so overrides of OnKeyDown in the derived control
        /// run as for a real key press.
        /// </summary>
        private static void KeyDown(Control control, Keys key) =>
            typeof(Control).GetMethod("OnKeyDown", Hidden).Invoke(control, new object[] { new KeyEventArgs(key) });

        /// <summary>
        /// ProcessCmdKey takes the message by ref; an empty Message is passed and only the key
        /// argument carries the keystroke.
        /// </summary>
        private static void CmdKey(Keys key) =>
            typeof(FormHelp).GetMethod("ProcessCmdKey", Hidden).Invoke(Window, new object[] { new Message(), key });

        /// <summary>
        /// The main panel needs a database, hence the sqlite trait and the TestDatabase scope.
        /// </summary>
        [Fact]
        [Trait(TestDatabase.Trait, "sqlite")]
        public void F1AndTheHelpMenuOfTheMainPanelOpenTheWelcomeTopic()
        {
            using (new TestDatabase())
            using (var panel = new FormMainPanel())
            {
                panel.Show();
                KeyDown(panel, Keys.F1);
                Assert.True(Window.Visible);
                Assert.Equal("welcome", Shown);
                // Closing between the two checks makes the menu path open a new window instead of
                // finding the one F1 opened.
                Close();
                // The ampersand is the WinForms mnemonic marker, so the item's Text includes it.
                Dialogs.All(panel).OfType<MenuStrip>().Single().Items.Cast<ToolStripItem>().Single(i => i.Text == "&Help").PerformClick();
                Assert.Equal("welcome", Shown);
            }
        }

        [Fact]
        public void TypingListsTheMatchesTitleFirstAndEnterOpensTheFirst()
        {
            FormHelp.ShowHelp();
            TextBox search = Find<TextBox>();
            // Setting Text raises TextChanged, which refills the result tree without simulated
            // keystrokes.
            search.Text = "excel import";
            TreeView tree = Find<TreeView>();
            // Matches sit as children of top-level group nodes, so summing the children of each
            // group must equal the number of search hits.
            Assert.Equal(csHelpContent.Search("excel import").Count, tree.Nodes.Cast<TreeNode>().Sum(n => n.Nodes.Count));
            // Each result node's Tag holds the topic id; the first child of the first group is the
            // top-ranked hit.
            Assert.Equal("project-excel", tree.Nodes[0].Nodes[0].Tag);
            KeyDown(search, Keys.Enter);
            Assert.Equal("project-excel", Shown);
        }

        [Fact]
        public void ALinkInTheRelatedBlockOpensItsTopic()
        {
            FormHelp.ShowHelp("welcome");
            HelpContentView viewer = Find<HelpContentView>();
            // Refresh paints the viewer synchronously before the link rectangles are read from
            // _links.
            viewer.Refresh();
            var links = (System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<System.Drawing.Rectangle, string>>)
                typeof(HelpContentView).GetField("_links", Hidden).GetValue(viewer);
            var link = links.Single(l => l.Value == "concepts").Key;
            // The stored rectangle is shifted into client coordinates by adding the padding and
            // AutoScrollPosition.Y (zero or negative when scrolled), plus 2 pixels to land inside
            // it. For example, a link at y 300 with top padding 12, scrolled by 100, is clicked at
            // 300 + 12 - 100 + 2 = 214.
            var at = new MouseEventArgs(MouseButtons.Left, 1, link.X + viewer.Padding.Left + 2, link.Y + viewer.Padding.Top + viewer.AutoScrollPosition.Y + 2, 0);
            typeof(Control).GetMethod("OnMouseClick", Hidden).Invoke(viewer, new object[] { at });
            Assert.Equal("concepts", Shown);
        }

        [Fact]
        public void BackAndForwardWalkTheHistoryAndReopeningAddsNoEntry()
        {
            FormHelp.ShowHelp("welcome");
            FormHelp.ShowHelp("faq");
            // Showing the current topic again must not push a history entry, so a single Back
            // reaches welcome and disables Back.
            FormHelp.ShowHelp("faq");
            Button back = Find<Button>("←  Back"), forward = Find<Button>("Forward  →");
            back.PerformClick();
            Assert.Equal("welcome", Shown);
            Assert.False(back.Enabled);
            forward.PerformClick();
            Assert.Equal("faq", Shown);
            Assert.False(forward.Enabled);
        }

        [Fact]
        public void CopyTopicPutsThePlainTextOnTheClipboard()
        {
            FormHelp.ShowHelp("faq");
            Find<Button>("Copy topic").PerformClick();
            // Compared against the topic's own ToPlainText; the exact text format is checked in
            // PlainTextRendersEveryBlockKind.
            Assert.Equal(csHelpContent.ById("faq").ToPlainText(), Clipboard.GetText());
        }

        [Fact]
        public void AnUnknownIdFallsBackToWelcome()
        {
            FormHelp.ShowHelp("no-such-topic");
            Assert.Equal("welcome", Shown);
        }

        [Fact]
        public void EscClearsTheSearchFirstAndClosesTheWindowNext()
        {
            FormHelp.ShowHelp();
            TextBox search = Find<TextBox>();
            search.Focus();
            search.Text = "excel";
            // The first Esc only empties a non-empty search box, and the window stays open.
            CmdKey(Keys.Escape);
            Assert.Equal("", search.Text);
            Assert.NotNull(Window);
            CmdKey(Keys.Escape);
            // With the box already empty, Esc closes the window and the shared instance is
            // cleared.
            Assert.Null(Window);
        }

        [Fact]
        public void ASecondShowHelpReusesTheOpenWindow()
        {
            FormHelp.ShowHelp();
            FormHelp first = Window;
            FormHelp.ShowHelp("faq");
            Assert.Same(first, Window);
            Assert.Equal("faq", Shown);
            // The reused form must also be the only FormHelp among the application's open forms.
            Assert.Single(Application.OpenForms.OfType<FormHelp>());
        }

        [Fact]
        public void AThemeSwitchRecoloursTheOpenWindow()
        {
            // SetMode(false) is the dark mode, as the next test's name shows. The window opens in
            // light mode and must follow a switch made while it is open. AppTheme is static, so
            // the finally block restores light mode for later tests.
            AppTheme.SetMode(true);
            FormHelp.ShowHelp();
            try
            {
                AppTheme.SetMode(false);
                Assert.Equal(AppTheme.PageBg, Window.BackColor);
                Assert.Equal(AppTheme.CardBg, Find<HelpContentView>().BackColor);
                Assert.Equal(AppTheme.TextPrimary, Find<TextBox>().ForeColor);
            }
            finally { AppTheme.SetMode(true); }
        }

        [Fact]
        public void InTheDarkThemeTheSearchTextStandsOutFromItsBox()
        {
            AppTheme.SetMode(false);
            try
            {
                FormHelp.ShowHelp();
                TextBox search = Find<TextBox>();
                // GetBrightness returns HSL lightness from 0 to 1. For example, text at 0.9 on a
                // box at 0.2 gives 0.7, which passes the 0.5 threshold.
                Assert.True(Math.Abs(search.ForeColor.GetBrightness() - search.BackColor.GetBrightness()) > 0.5f);
            }
            finally { AppTheme.SetMode(true); }
        }
    }

    public class HelpContentTests
    {
        /// <summary>
        /// Only its name matters: the test expects TopicIdForPage to map this unrelated local type
        /// to work-entry, so the lookup goes by type name.
        /// </summary>
        private class ucWorkEntry { }

        [Fact]
        public void SearchListsPagesHoldingEveryWordByScoreThenCategory()
        {
            var both = csHelpContent.Search("excel import");
            var excel = csHelpContent.Search("excel");
            Assert.True(excel.Count > both.Count);
            // Ids are sorted on both sides because the ranking differs between the two searches;
            // only the set of topics is compared here.
            Assert.Equal(excel.Where(t => t.SearchBlob.Contains("import")).Select(t => t.Id).OrderBy(id => id), both.Select(t => t.Id).OrderBy(id => id));
            // 3: both words in the title; 2: in title, summary or keywords; 1: only in the body,
            // where "using-help" (Getting Started) comes after higher scores but first among its equals.
            Assert.Equal(new[] { "project-excel", "equipment-project", "meeting-notes", "using-help", "project-management", "project-works", "report-person", "equipment-library", "faq" },
                both.Select(t => t.Id));
        }

        [Fact]
        public void ByIdIgnoresCaseAndAnswersNullForNullOrUnknown()
        {
            Assert.Null(csHelpContent.ById(null));
            Assert.Null(csHelpContent.ById("no-such-topic"));
            Assert.Same(csHelpContent.ById("welcome"), csHelpContent.ById("WelCome"));
        }

        [Fact]
        public void TopicIdForPageMapsKnownScreensAndFallsBackToWelcome()
        {
            Assert.Equal("work-entry", csHelpContent.TopicIdForPage(typeof(ucWorkEntry)));
            Assert.Equal("welcome", csHelpContent.TopicIdForPage(typeof(HelpContentTests)));
            Assert.Equal("welcome", csHelpContent.TopicIdForPage(null));
        }

        [Fact]
        public void PlainTextRendersEveryBlockKind()
        {
            // Every builder method returns the builder, so one chain adds each block kind once and
            // Topic yields the finished topic.
            HelpTopic topic = new HelpTopicBuilder("t", "Cat", "Tab", "Sum.")
                .H2("Sec").H3("Sub").P("A **bold** `code`.").Bullets("b1", "b2").Steps("s1", "s2")
                .Table(new[] { "H1", "H2" }, new[] { "c1", "c2" }).Fields("L", "V")
                .Tip("t").Note("n").Warn("w").RuleBox("r").Divider().Related("welcome").Topic;
            // In the expected text, H2 is uppercased and underlined, and the ** and backtick
            // markers are stripped. Steps are numbered, and table and field cells are
            // tab-separated. Callouts carry TIP, NOTE, CAUTION or RULE prefixes, the divider is 40
            // dashes, and no line names the related topic.
            string[] lines =
            {
                "Tab", "====", "Sum.", "", "", "SEC", "----", "", "Sub", "A bold code.", "",
                "  - b1", "  - b2", "", "  1. s1", "  2. s2", "", "  H1\tH2", "  c1\tc2", "", "  L\tV", "",
                "  TIP: t", "", "  NOTE: n", "", "  CAUTION: w", "", "  RULE: r", "", new string('-', 40), ""
            };
            Assert.Equal(string.Join(Environment.NewLine, lines), topic.ToPlainText());
        }
    }
}
