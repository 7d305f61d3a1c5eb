using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BraraVel.Logic;

namespace BraraVel
{
    class csAppConfig
    {
        // Build stamp, "yyyy.MM.dd.HHmm", bump on every change.
        internal const string InstalledVersion = "2026.06.26.1500";

        // Where the version stamp gets persisted on this machine.
        private static string InstalledVersionFile {
            get {
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    "ValvivelScheduler", "installedversion.txt");
            }
        }

        // The build stamp taken from the last write time of the assembly on disk.
        private static string GetBuildStamp() {
            // Any failure reading the assembly location or its timestamp yields null rather than
            // an exception, so callers fall back to the persisted stamp or the constant.
            try {
                string loc = System.Reflection.Assembly.GetExecutingAssembly().Location;
                if (string.IsNullOrEmpty(loc) || !File.Exists(loc)) {
                    return null;
                }

                // Invariant culture keeps the stamp in the same "yyyy.MM.dd.HHmm" shape as
                // InstalledVersion regardless of the user's locale, so both parse the same way.
                return File.GetLastWriteTime(loc).ToString("yyyy.MM.dd.HHmm", System.Globalization.CultureInfo.InvariantCulture);
            }
            catch {
                return null;
            }
        }

        /// <summary>
        /// Picks the version to report: a build on disk newer than the persisted stamp, else the
        /// persisted stamp, else the build stamp, else the compiled-in constant.
        /// </summary>
        internal static string GetInstalledVersion() {
            string fileStamp = null;
            try {
                string path = InstalledVersionFile;
                if (File.Exists(path)) {
                    string s = File.ReadAllText(path).Trim();
                    if (!string.IsNullOrWhiteSpace(s)) {
                        fileStamp = s;
                    }
                }
            }
            catch {
            }

            string buildStamp = GetBuildStamp();
            // Either stamp may be null here; the comparison below relies on how parsePluginDate
            // handles that, and the null check on buildStamp keeps an unreadable build from
            // winning.
            DateTime fileDate = csStartupConfig.parsePluginDate(fileStamp);
            DateTime buildDate = csStartupConfig.parsePluginDate(buildStamp);

            // A build on disk newer than the persisted stamp wins.
            if (buildDate > fileDate && !string.IsNullOrEmpty(buildStamp)) {
                return buildStamp;
            }

            if (fileStamp != null) {
                return fileStamp;
            }

            return buildStamp ?? InstalledVersion;
        }

        internal static void SetInstalledVersion(string version) {
            try {
                if (string.IsNullOrWhiteSpace(version)) {
                    return;
                }

                string path = InstalledVersionFile;
                // Creates the app folder under LocalApplicationData on first write; WriteAllText
                // would fail without it.
                Directory.CreateDirectory(Path.GetDirectoryName(path));
                File.WriteAllText(path, version.Trim());
            }
            catch {
                // Persistence is best effort.
            }
        }

        // -1 = none chosen, use defaults. Subscribers react via the event.
        internal static int ActiveProjectId {
            get { return _activeProjectId; }
            // Setting the same id again raises no event, so subscribers only reload on a real
            // project change.
            set {
                if (_activeProjectId == value) {
                    return;
                }
                _activeProjectId = value;
                // The sender is null because the property is static; handlers must not rely on it.
                ActiveProjectChanged?.Invoke(null, EventArgs.Empty);
            }
        }

        internal static event EventHandler ActiveProjectChanged;

        // -1 = not chosen yet.
        private static int _activeProjectId = -1;

        internal static bool ActiveProjectIsCompleted = false;

        internal static HashSet<(string, string)> openedResponsibleProjects = new HashSet<(string, string)>();
        internal static HashSet<(string, string)> openedControlProjects = new HashSet<(string, string)>();

        internal static int CompanyID = 1;
        internal static int dataRefreshTime = 60;
        internal static DateTime globalDateAssignmentManagement = DateTime.Now;
        internal static DateTime globalDateDashboard = DateTime.Now;

        // 0 or less means "not set" and csAppConfig.WorkHoursPerDay falls back to 9.
        internal static double companyDayWorkHour = 0;

        // Display mode for Estimated/Duration: false = days (default), true = hours.
        // DB columns are always in days; DisplayToDb / DbToDisplay do the conversion.
        public static bool DurationInHours { get { return ShowDurationInHours; } }

        /// <summary>
        /// Falls back to 9 for zero or negative values, so a missing setting never causes a divide
        /// by zero in the duration converters.
        /// </summary>
        private static double HoursPerDay { get { return companyDayWorkHour > 0 ? companyDayWorkHour : 9; } }
        public static double WorkHoursPerDay { get { return HoursPerDay; } }

        // Special / holiday calendar, keyed by date (day precision).
        public static Dictionary<DateTime, csSpecialDay> SpecialDays { get; set; } = new Dictionary<DateTime, csSpecialDay>();

        /// <summary>
        /// Lookups use d.Date because SpecialDays is keyed at day precision; a time-of-day part
        /// would otherwise miss the entry.
        /// </summary>
        public static bool IsSpecialDay(DateTime d) { return SpecialDays.ContainsKey(d.Date); }
        public static bool IsHalfDay(DateTime d) { csSpecialDay sd; return SpecialDays.TryGetValue(d.Date, out sd) && sd.IsHalfDay; }
        public static string SpecialDayName(DateTime d) { csSpecialDay sd; return SpecialDays.TryGetValue(d.Date, out sd) ? sd.Name : null; }

        // A calendar day is not a working day when it is a Saturday or Sunday or a full
        // special holiday (a half-day special still counts as worked, at half expected).
        public static bool IsNonWorkingDay(DateTime d) {
            // Weekends are checked first, so a special day falling on Saturday or Sunday is still
            // non-working even if marked as a half day.
            if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) {
                return true;
            }

            csSpecialDay sd;
            return SpecialDays.TryGetValue(d.Date, out sd) && !sd.IsHalfDay;
        }

        // Expected hours on a calendar day. Weekends and full specials are 0 and a
        // half-day special counts half.
        public static double ExpectedHoursForDay(DateTime d) {
            if (d.DayOfWeek == DayOfWeek.Saturday || d.DayOfWeek == DayOfWeek.Sunday) {
                return 0;
            }

            csSpecialDay sd;
            if (SpecialDays.TryGetValue(d.Date, out sd)) {
                // With the default 9 hours a half day expects 4.5 hours.
                return sd.IsHalfDay ? WorkHoursPerDay / 2 : 0;
            }

            return WorkHoursPerDay;
        }

        // Reads the named public static property by reflection; throws if it does not exist.
        public static object GetPropValue(string propName) {
            Type type = typeof(csAppConfig);
            // Only public static properties are found; the internal static fields in this class
            // cannot be read this way.
            PropertyInfo pInfo = type.GetProperty(propName, BindingFlags.Static | BindingFlags.Public);
            if (pInfo == null) {
                throw new Exception("Property '" + propName + "' not found on type '" + type.Name + "'");
            }

            return pInfo.GetValue(null);
        }

        // Client->DB and DB->client converters. In hours mode the displayed hours are
        // divided by HoursPerDay to get stored days. In days mode both directions are no-ops.
        public static double DisplayToDbEstimatedDuration(double value) { return DurationInHours ? value / HoursPerDay : value; }
        public static double DbToDisplayEstimatedDuration(double value) { return DurationInHours ? value * HoursPerDay : value; }

        public static void ControlVersion() {}

        public static bool DepartmentIsVisibleForAssignments { get; set; } = true;
        public static bool PriorityIsVisibleForAssignments { get; set; } = true;

        public static bool AllWorkAffordsVisibleForDesignManager { get; set; } = true;

        public static bool UserCanAssign { get; set; } = true;
        public static bool DisciplineIsVisibleForWorkEntry { get; set; } = true;
        public static bool FolderIsVisibleForProjects { get; set; } = true;
        public static bool WorkListAccToAssign { get; set; } = true;
        public static bool ShowDrawingNumberInWorklist { get; set; } = false;
        public static bool DataRefreshIsActive { get; set; } = true;
        public static bool workEntryFlag { get; set; } = false;
        public static bool ResourceIsVisible { get; set; } = false;
        public static bool CheckStartedJobForWorks { get; set; } = false;
        public static bool RevisionIsVisibleForWorkEntry { get; set; } = true;
        public static bool ApplicationTheme { get; set; } = true;
        public static bool ActivationIdIsVisibleForProjectManagement { get; set; } = true;
        public static bool ShowDurationInHours { get; set; } = false;
        public static bool DurationModeSeeded { get; set; } = false;

        public csAppConfig() {
        }
        internal static string baseStr = "name=scheduleClientEntities";
        internal static string generalStr = "name=generalEntities";
        internal static string analyticsBaseStr = "name=analyticsEntities";
        internal static string reportTab = "";
        internal static int reportUser = -1;

    }
}
