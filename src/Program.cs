/*
 * Starts the WinForms app: sets rendering defaults, registers startup, applies the saved theme,
 * and opens the main panel only if the license check passes; controlVersion runs on both paths,
 * after the form closes or right after the message.
 */
using BraraVel.Logic;
using BraraVel.Logic.Handlers;
using BraraVel.View;
using System;
using System.Windows.Forms;

namespace BraraVel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            // Both rendering calls must come before the first window is created.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            csStartupConfig.AddApplicationToStartup();

            // kayıtlı tema tercihini uygula
            try
            {
                // Any failure reading or applying the setting is swallowed, so startup goes on
                // without the saved theme.
                var lightTheme = Properties.Settings.Default.ApplicationTheme;
                csAppConfig.ApplicationTheme = lightTheme;
                AppTheme.SetMode(lightTheme);
            }
            catch { }

            if (!csStartupConfig.checkLicense())
            {
                csLogHandler.msb("License duration is ended!", false);
            }
            else
            {
                Application.Run(new FormMainPanel());
            }

            csStartupConfig.controlVersion();
        }
    }
}
