using System;
using System.Drawing;
using System.Globalization;
using System.Windows.Forms;
using BraraVel.DataAccessLayer;
using BraraVel.Logic;
using BraraVel.Logic.Enums;
using BraraVel.Logic.Help;

namespace BraraVel.View
{
    /// <summary>
    /// The main window, shown when the licence holds. It follows the theme while it is open.
    /// </summary>
    class FormMainPanel : Form
    {
        /// <summary>
        /// The page shown in the panel. There are no pages yet, so F1 opens the welcome topic.
        /// </summary>
        private UserControl activePage = null;

        public FormMainPanel()
        {
            Text = "ValvivelScheduler";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1200, 760);
            MinimumSize = new Size(800, 500);
            Icon = Properties.Resources.Valvivel_Software_Scheduler_ICO_2;
            ApplyTheme();

            // F1 from any control, and the Help menu, open the guide on the page shown.
            KeyPreview = true;
            KeyDown += (s, e) => { if (e.KeyCode == Keys.F1) { ShowHelp(); e.Handled = true; } };
            MenuStrip menu = new MenuStrip();
            menu.Items.Add("&Help", null, (s, e) => ShowHelp());
            MainMenuStrip = menu;
            Controls.Add(menu);

            AppTheme.ThemeChanged += OnThemeChanged;
            FormClosed += (s, e) => AppTheme.ThemeChanged -= OnThemeChanged;
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            loadCompanySettings();
            startNotificationTimer();
        }

        /// <summary>
        /// Every csAppConfig.dataRefreshTime seconds, while data refresh is on, polls the user's
        /// notifications: the Monday checks once on a Monday, the rejection warning once a day, and
        /// this panel as what the evening work-entry question shows.
        /// </summary>
        private void startNotificationTimer()
        {
            var timer = new Timer { Interval = csAppConfig.dataRefreshTime * 1000 };
            timer.Tick += async (s, e) =>
            {
                if (!csAppConfig.DataRefreshIsActive)
                    return;
                DateTime today = DateTime.Today;
                await Logic.Handlers.csNotificationHandler.NotificationControl(
                    today.DayOfWeek == DayOfWeek.Monday && Properties.Settings.Default.PreviousWarnMondayDate.Date != today,
                    Properties.Settings.Default.PreviousRejectWarnDate.Date != today, false, Visible, this);
            };
            FormClosed += (s, e) => timer.Dispose();
            timer.Start();
        }

        /// <summary>
        /// Reads the company's settings into csAppConfig: every flag through getCompanySetting (a
        /// missing one is stored with the app default), the day's work hours and the special days.
        /// </summary>
        private static void loadCompanySettings()
        {
            int companyId = csAppConfig.CompanyID;
            foreach (csEnum.CompanySettingsName name in Enum.GetValues(typeof(csEnum.CompanySettingsName)))
            {
                if (name == csEnum.CompanySettingsName.CompanyHours || name == csEnum.CompanySettingsName.SpecialDays)
                    continue;
                typeof(csAppConfig).GetProperty(name.ToString()).SetValue(null, repoCompanySetting.getCompanySetting(name, companyId));
            }
            csAppConfig.companyDayWorkHour = double.Parse(repoCompanySetting.getCompanySettingString(
                csEnum.CompanySettingsName.CompanyHours, companyId, "9"), CultureInfo.InvariantCulture);
            csAppConfig.SpecialDays = csSpecialDays.ParseLines(
                repoCompanySetting.getCompanySettingStringList(csEnum.CompanySettingsName.SpecialDays, companyId));
        }

        private void ShowHelp()
        {
            FormHelp.ShowHelp(csHelpContent.TopicIdForPage(activePage?.GetType()));
        }

        private void OnThemeChanged(object sender, EventArgs e)
        {
            ApplyTheme();
        }

        private void ApplyTheme()
        {
            BackColor = AppTheme.PageBg;
            ForeColor = AppTheme.TextPrimary;
        }
    }
}
