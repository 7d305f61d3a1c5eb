using System;
using System.Drawing;
using System.Windows.Forms;
using BraraVel.Logic;

namespace BraraVel.View
{
    /// <summary>
    /// The main window, shown when the licence holds. It follows the theme while it is open.
    /// </summary>
    class FormMainPanel : Form
    {
        public FormMainPanel()
        {
            Text = "ValvivelScheduler";
            StartPosition = FormStartPosition.CenterScreen;
            Size = new Size(1200, 760);
            MinimumSize = new Size(800, 500);
            Icon = Properties.Resources.Valvivel_Software_Scheduler_ICO_2;
            ApplyTheme();

            AppTheme.ThemeChanged += OnThemeChanged;
            FormClosed += (s, e) => AppTheme.ThemeChanged -= OnThemeChanged;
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
