/*
 * Registers the executable to start at user logon, compares the running assembly version with a
 * stored "Version" parameter, runs a license check, and looks up newer scheduler plugin releases
 * whose version numbers are dates. controlVersion first reads the "doControl" parameter and does
 * nothing more when it is "0". getAvailablePluginUpdate parses every stored plugin number with
 * parsePluginDate and returns the newest row dated after the installed version.
 */
using System;
using System.Windows.Forms;
using System.Linq;
using System.Security.Permissions;
using BraraVel.View.Forms;
using Newtonsoft.Json;
using Microsoft.Win32;

namespace BraraVel
{
    class csStartupConfig
    {
        public static void AddApplicationToStartup()
        {
            // The Run key is opened writable under the current user, and the path is wrapped in
            // quotes so a path containing spaces launches as one command.
            using (Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Microsoft\\Windows\\CurrentVersion\\Run", true))
            {
                key.SetValue("BraraVel", "\"" + System.Windows.Forms.Application.ExecutablePath + "\"");
            }
        }
        internal static void controlVersion()
        {
            using (BraraVel.scheduleClientEntities entities = new BraraVel.scheduleClientEntities())
            {
                if (entities.Database.Connection.State != System.Data.ConnectionState.Open)
                    entities.Database.Connection.Open();

                // Single throws when there is no "doControl" row or more than one.
                if (entities.Params.Where(r => r.Name == "doControl").Single().Value == "0")
                    return;

                string assemblyVersion = csMethods.getAssemblyVersion();
                System.Version currentVersion = new System.Version(assemblyVersion);
                Params storedVersionParam = entities.Params.Where(r => r.Name.Equals("Version")).SingleOrDefault();
                System.Version storedVersion = new System.Version(storedVersionParam.Value);
                if (currentVersion > storedVersion)// anlaşmalı paketleri yükledikten sonra versiyon düzelemek için
                {
                    storedVersionParam.Value = assemblyVersion;
                    entities.SaveChanges();
                }
                else if (storedVersion > currentVersion)
                {
                    BraraVel.View.Forms.AppMessageBox.Show("Please update ValvivelScheduler from server!", "ValvivelScheduler");
                }
            }
        }

        internal static bool checkLicense()
        {
            FormLicenseInfoControl frm = new FormLicenseInfoControl();

            frm.controlLicense();

            // The result comes from the static cert field that controlLicense sets, not from the
            // frm instance.
            return FormLicenseInfoControl.cert;
        }

        internal static Version getAvailablePluginUpdate(string installedVersion)
        {
            bool ignoredCheckFailed;
            // A null result here can mean either that no newer release exists or that the lookup
            // failed.
            return getAvailablePluginUpdate(installedVersion, out ignoredCheckFailed);
        }

        internal static Version getAvailablePluginUpdate(string installedVersion, out bool checkFailed)
        {
            checkFailed = false;
            try
            {
                System.DateTime installed = parsePluginDate(installedVersion);
                using (generalEntities db = new generalEntities())
                {
                    // ToList loads the rows so parsePluginDate runs in memory; unparseable numbers
                    // become MinValue and never count as newer.
                    return db.Version
                        .Where(v => v.Plugin == "scheduler")
                        .ToList()
                        .Select(v => new { Row = v, Date = parsePluginDate(v.Number) })
                        .Where(x => x.Date > installed)
                        .OrderByDescending(x => x.Date)
                        .Select(x => x.Row)
                        .FirstOrDefault();
                }
            }
            catch (System.Exception)
            {
                // Any failure, including database or connection errors, sets the flag and returns
                // null.
                checkFailed = true;
                return null;
            }
        }

        // Handles an optional "v" prefix, single-digit month/day and two- vs four-digit years.
        // Unparseable input returns DateTime.MinValue so callers can reject it without throwing.
        internal static System.DateTime parsePluginDate(string raw)
        {
            if (string.IsNullOrWhiteSpace(raw))
                return System.DateTime.MinValue;

            // For example, "v24.3.5" is trimmed to "24.3.5", which matches "yy.M.d" and gives 5
            // March 2024, and "2024.03.05.1430" gives 14:30 that day.
            string[] fmts = new string[]
            {
                "yyyy.MM.dd.HHmm", "yyyy.M.d.HHmm", "yyyy.M.dd.HHmm", "yyyy.MM.d.HHmm",
                "yy.MM.dd.HHmm",   "yy.M.d.HHmm",   "yy.M.dd.HHmm",   "yy.MM.d.HHmm",
                "yyyy.MM.dd",      "yyyy.M.d",      "yyyy.M.dd",      "yyyy.MM.d",
                "yy.MM.dd",        "yy.M.d",        "yy.M.dd",        "yy.MM.d"
            };

            string src = raw.Trim();
            if (src.StartsWith("v", System.StringComparison.OrdinalIgnoreCase))
                src = src.Substring(1).Trim();

            System.DateTime parsed;
            if (System.DateTime.TryParseExact(src, fmts, System.Globalization.CultureInfo.InvariantCulture,
                System.Globalization.DateTimeStyles.None, out parsed))
                return parsed;

            // TryParseExact needs the whole string to match one format, so trailing text also
            // leads here.
            return System.DateTime.MinValue;
        }
    }
}
