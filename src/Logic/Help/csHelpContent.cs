/*
 * Holds the in-app user guide as a static catalogue of help topics and serves it through listing,
 * lookup by id and keyword search. Eight private Add methods each append one category's topics to
 * a shared list. EnsureLoaded runs them once, on the first call to All, Categories, ById or
 * Search, then sorts the result by CategoryOrder and builds a case-insensitive id index. From then
 * on every public method reads the same _topics list and _byId dictionary. TopicIdForPage turns a
 * screen's type name into one of the topic ids registered here, so the guide can open on the
 * matching page, and falls back to the welcome topic.
 */
namespace BraraVel.Logic.Help
{
    /// <summary>
    /// Static holder with no instances, so the topic list and index are shared by every caller in
    /// the process and built once.
    /// </summary>
    public static class csHelpContent
    {
        /// <summary>
        /// Serves as the id of the first topic in AddGettingStarted and as the fallback result of
        /// TopicIdForPage. Both places use the constant rather than a literal, so changing this
        /// value moves them together.
        /// </summary>
        public const string WelcomeId = "welcome";

        /// <summary>
        /// These category strings do two jobs: each topic's Category is set from one of them, and
        /// CategoryOrder lists the same constants to fix the display order. A topic built with a
        /// literal category text instead of a constant would not be found in CategoryOrder and
        /// would be sorted after every listed category.
        /// </summary>
        public const string CatStart = "Getting Started";
        public const string CatDaily = "Daily Work";
        public const string CatProjects = "Projects & Works";
        public const string CatReports = "Reports";
        public const string CatInventory = "Inventory";
        public const string CatQuality = "Quality & Meetings";
        public const string CatAdmin = "Administration";
        public const string CatReference = "Reference";

        /// <summary>
        /// Null until the first load, and that null is the only "not loaded yet" flag EnsureLoaded
        /// tests. Once set, it holds every topic sorted by category rank.
        /// </summary>
        private static System.Collections.Generic.List<HelpTopic> _topics;
        /// <summary>
        /// Id index built from _topics after sorting. Its comparer ignores case, so
        /// ById("Work-Entry") and ById("work-entry") return the same topic.
        /// </summary>
        private static System.Collections.Generic.Dictionary<string, HelpTopic> _byId;

        /// <summary>
        /// Builds the catalogue on first use and does nothing on later calls. The steps are:
        /// collect every category's topics into a local list, sort that list by each topic's rank
        /// in CategoryOrder, publish it to _topics, then index it by id. Every public reader calls
        /// this first, so callers need no separate initialisation step.
        /// </summary>
        private static void EnsureLoaded()
        {
            // _topics is assigned only after the full list has been built and sorted. Because of
            // that, a non-null value here means the data is complete, and a repeat call returns
            // without rebuilding.
            if (_topics != null) return;

            // The topics are gathered in a local list instead of filling _topics directly. That
            // keeps _topics null, and so still reads as "not loaded", until sorting has finished.
            var list = new System.Collections.Generic.List<HelpTopic>();
            // The call order of these Add methods fixes the order of topics within each category.
            // The later OrderBy is stable, so topics sharing a rank keep the order in which they
            // were appended.
            AddGettingStarted(list);
            AddDailyWork(list);
            AddProjects(list);
            AddReports(list);
            AddInventory(list);
            AddQualityAndMeetings(list);
            AddAdministration(list);
            AddReference(list);

            // The sort key is the category's index in CategoryOrder, and an unknown category gets
            // int.MaxValue so it lands at the end. Example: a topic in CatAdmin gets key 6 and a
            // topic in CatStart gets key 0, so CatStart topics come first. Inside a category the
            // insertion order survives because OrderBy is stable. As a result, the welcome topic,
            // which AddGettingStarted appends first, is the first element of _topics.
            _topics = System.Linq.Enumerable.ToList(System.Linq.Enumerable.OrderBy(list, t => System.Array.IndexOf(CategoryOrder, t.Category) < 0 ? int.MaxValue : System.Array.IndexOf(CategoryOrder, t.Category)));

            // The comparer ignores case, so ids that differ only in letter case count as the same
            // key here.
            _byId = new System.Collections.Generic.Dictionary<string, HelpTopic>(System.StringComparer.OrdinalIgnoreCase);
            // The loop walks the sorted list. When two topics share an id, the one earlier in
            // category order is the one that gets indexed.
            foreach (var t in _topics)
            {
                // When an id is already present, the later topic is skipped instead of calling
                // Add, which would throw on a duplicate key. The first topic with that id wins,
                // and loading never fails because of a repeated id.
                if (!_byId.ContainsKey(t.Id)) _byId.Add(t.Id, t);
            }
        }

        /// <summary>
        /// Returns every topic in category order, with insertion order kept inside each category.
        /// The value returned is the stored list itself, not a copy.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<HelpTopic> All()
        {
            EnsureLoaded();
            return _topics;
        }

        /// <summary>
        /// Yields the categories that actually have topics, taken from the loaded list. A constant
        /// in CategoryOrder with no topics would therefore not appear.
        /// </summary>
        public static System.Collections.Generic.IEnumerable<string> Categories()
        {
            EnsureLoaded();
            // Distinct removes repeats, because many topics share one category, so each category
            // name is yielded once.
            return System.Linq.Enumerable.Distinct(System.Linq.Enumerable.Select(_topics, t => t.Category));
        }

        /// <summary>
        /// Returns the topic whose id matches, ignoring case, or null when there is no match.
        /// </summary>
        public static HelpTopic ById(string id)
        {
            EnsureLoaded();
            // Null and empty ids return null before the lookup. TryGetValue on a Dictionary throws
            // ArgumentNullException for a null key, so this check turns a missing id into a plain
            // "not found".
            if (string.IsNullOrEmpty(id)) return null;
            HelpTopic t;
            // Unknown ids also give null, so callers must check for null whatever id they pass.
            return _byId.TryGetValue(id, out t) ? t : null;
        }

        /// <summary>
        /// Returns the topics that contain every word of the query, best matches first. Each match
        /// is ranked 3 when all words are in the title, 2 when all are in the title, summary and
        /// keywords together, and 1 when they are only found in SearchBlob. Ties are broken by
        /// category rank. The result is always a new list, so callers may change it freely.
        /// </summary>
        public static System.Collections.Generic.List<HelpTopic> Search(string query)
        {
            EnsureLoaded();
            // A blank or whitespace-only query returns every topic in _topics order, as a fresh
            // copy. An empty search box therefore lists the whole guide instead of nothing.
            if (string.IsNullOrWhiteSpace(query)) return System.Linq.Enumerable.ToList(_topics);

            // The query is lower-cased and split on spaces, commas and semicolons, and empty
            // pieces are dropped. Example: "Excel,  import" becomes the two words "excel" and
            // "import". A query made only of separators, such as ";,", passes the blank check
            // above but splits into zero words; Enumerable.All over an empty set is true, so every
            // topic then matches with score 3.
            var words = query.ToLowerInvariant().Split(new[] { ' ', ',', ';' }, System.StringSplitOptions.RemoveEmptyEntries);
            // Each entry pairs a score with its topic, so the topics can be sorted by score and
            // still be returned in their original objects.
            var scored = new System.Collections.Generic.List<System.Collections.Generic.KeyValuePair<int, HelpTopic>>();
            foreach (var t in _topics)
            {
                // The title is lower-cased on its own so the highest tier can test it by itself.
                var title = t.Title.ToLowerInvariant();
                // Title, summary and keywords are joined with spaces into one lower-cased string
                // for the middle tier. A word that spans the join is not split by it: the space
                // keeps the end of one part from running into the next.
                var head = (t.Title + " " + t.Summary + " " + t.Keywords).ToLowerInvariant();
                // SearchBlob is used exactly as the topic provides it, without lowering its case
                // here. Only the query words are lower-cased.
                var body = t.SearchBlob;
                // A topic qualifies only when every query word is a substring of its SearchBlob.
                // The match is on substrings, not whole words, so "import" also matches
                // "importing" and "imports". A topic missing any single word is skipped before it
                // is scored.
                if (!System.Linq.Enumerable.All(words, w => body.Contains(w))) continue;
                // Starts every qualifying topic at zero; one of the three branches below then sets
                // its final score.
                int score = 0;
                // The tiers are tested from strictest to loosest. Example: for "excel import", the
                // project-excel title "Importing and exporting work items with Excel" contains
                // both words once lower-cased, so that topic scores 3. A topic that has both words
                // only in its keywords scores 2. One that has them only in its body text scores 1.
                if (System.Linq.Enumerable.All(words, w => title.Contains(w))) score = 3;
                else if (System.Linq.Enumerable.All(words, w => head.Contains(w))) score = 2;
                else score = 1;
                // Only topics that passed the SearchBlob filter reach this line, so a score here
                // is always 1, 2 or 3.
                scored.Add(new System.Collections.Generic.KeyValuePair<int, HelpTopic>(score, t));
            }
            // Sorts by score from high to low, then by category rank, and then takes just the
            // topics. Both sorts are stable, so topics with equal score and category keep their
            // order from _topics. The first element is the one the guide's text promises Enter
            // will open.
            return System.Linq.Enumerable.ToList(System.Linq.Enumerable.Select(
                System.Linq.Enumerable.ThenBy(System.Linq.Enumerable.OrderByDescending(scored, kv => kv.Key), kv => System.Array.IndexOf(CategoryOrder, kv.Value.Category)),
                kv => kv.Value));
        }

        /// <summary>
        /// Maps a user control type to the topic that documents it.
        /// </summary>
        public static string TopicIdForPage(System.Type pageType)
        {
            // A null page type gives the welcome topic id instead of failing, so the guide always
            // has a topic to open.
            if (pageType == null) return WelcomeId;
            // The switch compares Type.Name, which is the short class name without its namespace.
            // Two page classes with the same short name in different namespaces therefore map to
            // the same topic. Every id returned below is one registered by an Add method in this
            // class, so ById resolves it.
            switch (pageType.Name)
            {
                // Each case pairs a screen type name with a topic id. Renaming the screen class
                // without updating its case makes F1 on that screen fall through to the welcome
                // topic.
                case "ucWorkEntry": return "work-entry";
                case "ucDashboard": return "dashboard-manager";
                case "ucEngineerDashboard": return "dashboard-engineer";
                case "ucApproveWork": return "approvals";
                case "ucAssignment": return "my-assignments";
                case "ucAssignmentManagement": return "assignment-management";
                case "ucProjectManagement": return "project-management";
                case "ucReports": return "reports-overview";
                case "ucReportByPhase": return "report-phase";
                case "ucReportByProject": return "report-project";
                case "ucReportByPerson": return "report-person";
                case "ucReportByDate": return "report-date";
                case "ucReportByGantChart": return "report-gantt";
                case "ucUserManagement": return "user-management";
                // Three different library screens share one topic, because phases and resources
                // are documented together in AddProjects.
                case "ucLibraryManagement": return "phases-resources";
                case "ucFolderManagement": return "phases-resources";
                case "ucResourceManagement": return "phases-resources";
                case "ucSettings": return "settings-overview";
                // Both equipment screen names lead to the same project-equipment topic; the
                // catalog and system screens have topics of their own.
                case "ucEquipment": return "equipment-project";
                case "ucEquipmentProject": return "equipment-project";
                case "ucEquipmentList": return "equipment-library";
                case "ucEquipmentSystem": return "equipment-system";
                // The two QA report screen names, which use different letter case, both map to the
                // report topic, while the checklist tab page maps to the checklist topic.
                case "ucQAReport": return "qa-reports";
                case "ucQaReportTabPage": return "qa-reports";
                case "ucQaChecklistTabPage": return "qa-checklists";
                case "ucMeetings": return "meetings";
                // Any screen without a case here opens the guide on the welcome topic rather than
                // on nothing.
                default: return WelcomeId;
            }
        }

        #region Getting Started

        /// <summary>
        /// Appends the getting-started topics in reading order. CatStart has rank 0 in
        /// CategoryOrder and sorting is stable, so the first topic appended here becomes the first
        /// topic of the whole guide.
        /// </summary>
        private static void AddGettingStarted(System.Collections.Generic.List<HelpTopic> list)
        {
            // Registers the welcome topic under WelcomeId, so ById(WelcomeId) and every
            // TopicIdForPage fallback land on it. The keyword string adds terms such as "home" and
            // "first time" to the middle tier of Search. The text's F1 tip relies on
            // TopicIdForPage. Each id given to Related matches the first argument of a
            // HelpTopicBuilder in this class.
            list.Add(new HelpTopicBuilder(WelcomeId, CatStart, "Welcome to ValvivelScheduler", "What the application does and where to start.", "start begin intro overview home first time new user")
                .P("ValvivelScheduler is an engineering project and man-hour tracking system. Engineers log the hours they spend on drawings and tasks, team leaders and design managers approve those hours, and the reports turn them into progress, budget and efficiency figures per project, phase, person and date.")
                .H2("The three things the application does")
                .Fields("Plan", "Projects are broken down into **work items** (drawings or tasks), each with a phase, discipline, budget and planned dates. Work items are then **assigned** to people.", "Record", "Engineers log hours against work items on the **Work Entry** screen. Each entry goes through an approval chain before it counts as approved effort.", "Report", "The **Reports** module compares budget against actual hours, produces phase-progress and Gantt views, and exports Excel/PDF deliverables.")
                .H2("Your first week")
                .Steps("Sign in with the account your administrator created for you. See **Signing in and licensing**.", "Open **Dashboard** to see what is assigned to you and whether your hours are complete.", "Open **Assignments** to see the work items you are responsible for.", "Open **Work Entry** every day, pick the work item you worked on, and log your hours with a short description.", "Check the **Dashboard** compliance list weekly: it lists every recent working day where your logged hours are below target, and exactly how many hours are missing.")
                .Tip("Press **F1** on any screen to open this guide directly on the page you are looking at.")
                .H2("What you can see depends on your role")
                .P("The sidebar is built from your role, so two colleagues can see a different set of screens. Some modules are also enabled per company. **Navigation and roles** explains exactly who sees what.")
                .Related("concepts", "navigation-roles", "work-entry", "faq")
                .Topic);

            // Defines the shared vocabulary (project, phase, discipline, work item, work afford,
            // assignment) that later topics use without explaining it again. The approval table
            // has a three-cell header, and each of its rows carries three cells. The phase codes
            // BD, BE, DE and PS named here are the same codes the report-phase and
            // phases-resources topics say the charts look for, so renaming one in the text means
            // updating all three.
            list.Add(new HelpTopicBuilder("concepts", CatStart, "Key concepts and vocabulary", "Project, phase, discipline, work item, work afford, assignment - and how they fit together.", "terminology glossary data model hierarchy budget actual afford")
                .P("Almost every screen in the application is built on the same small set of objects. Learning these five words makes the rest of the guide straightforward.")
                .H2("The structure of the work")
                .Fields("Project", "The top-level container - normally one vessel, hull or contract. A project is either **open** or **completed**; most drop-downs show one or the other, never both.", "Phase", "A stage of engineering inside the project. Typical phases are `BD` Basic Design, `BE` Basic Engineering, `DE` Detail Engineering and `PS` Production Support. Some grids label this column **Folder**.", "Discipline", "The technical field of a work item - hull, piping, electrical and so on. Users are assigned disciplines, which is one of the things that decides which work items they see.", "Work item", "One drawing or task: a name, an optional drawing number, a phase, a discipline, a **budget**, planned start/end dates, an optional resource, and a completed flag. Also called simply *work*.", "Work afford", "One hour entry: a person, a date, a number of hours, a description, and an approval status. The sum of approved work affords is the **actual** effort of a work item.", "Assignment", "The link that says *this person is responsible for this work item*, with a status, a deadline, an optional controller and an optional priority.")
                .H2("Budget versus Actual")
                .P("**Budget** (also shown as *Estimated duration*) is what the work item was planned to cost. It is always stored in days but can be displayed in hours - see **Duration units and work hours**. **Actual** is the sum of the hours logged against the work item, converted to the same unit.")
                .Bullets("`Actual %` (called *Planned %* on the phase report, where *Actual %* is a manual field you fill in yourself) = Actual / Budget - the share of the budget consumed.", "`Efficiency` = Estimated / Actual - above 100% means the work was done for less than its budget.", "Progress bars are capped at 100% visually, but the percentage text shows the real over-budget figure.")
                .H2("The approval chain")
                .P("A work afford is not counted until it is approved. Which status a new entry gets depends on who logs it:")
                .Table(new[] { "Who logs the hours", "The new entry starts as", "Who approves it" }, new[] {
                    new[] { "Engineer", "Pending", "Their team leader, specialist or PME" },
                    new[] { "Team leader, Specialist", "Pending", "Their design manager or administrator" },
                    new[] { "Design manager, Administrator, PME", "Approved", "No further approval needed" },
                    new[] { "Administrator on behalf of another user", "Approved", "No further approval needed" }})
                .Note("An entry is always in one of three states: **Pending**, **Approved** or **Rejected**.")
                .Warn("**Rejected hours are excluded from every total.** They stay visible (in red, with the rejection reason) so you can correct them, but they do not count as logged effort anywhere. Re-enter the hours correctly rather than waiting for the rejected entry to be fixed.")
                .Related("statuses", "work-entry", "approvals", "settings-duration")
                .Topic);

            // Documents the sidebar and role visibility in a two-column table; each row carries
            // two cells. The role ranking in the Note is stated again word for word in the RuleBox
            // of user-management. The four screens named as keeping their loaded data are listed
            // again in the faq topic's stale-data answer.
            list.Add(new HelpTopicBuilder("navigation-roles", CatStart, "Navigation and roles", "The sidebar, who sees which screen, the shared active project, and light/dark theme.", "sidebar menu permissions role engineer team leader design manager administrator pme access rights")
                .H2("The sidebar")
                .P("Every module is one click away in the left-hand sidebar. The item you are on is highlighted with the brand accent colour. Your name and role are shown at the top; **Logout** at the top switches user.")
                .H2("Who sees what")
                .Table(new[] { "Sidebar item", "Visible to" }, new[] {
                    new[] { "Dashboard", "Everyone (engineers get a different, personal dashboard)" },
                    new[] { "Pending Approvals", "DesignManager, TeamLeader, Specialist, Administrator, PME" },
                    new[] { "Work Entry", "Everyone" },
                    new[] { "Assignments", "Everyone" },
                    new[] { "Add/Update Project", "DesignManager, Administrator, PME" },
                    new[] { "Reports", "Everyone except Engineer (engineers see the Person report in some companies)" },
                    new[] { "User Management", "DesignManager, Administrator" },
                    new[] { "Assignment Management", "Anyone with the **Can Assign** flag, plus DesignManager and Administrator" },
                    new[] { "Administration", "DesignManager, Administrator" },
                    new[] { "Settings", "DesignManager, Administrator" },
                    new[] { "Quality Assurance, Inventory, Meetings", "Companies where these modules are licensed" },
                    new[] { "Help", "Everyone" }})
                .Note("Role levels are ranked **Engineer < TeamLeader / Specialist / PME < DesignManager < Administrator**. The ranking matters when building the reporting hierarchy and when deciding who approves whose hours.")
                .H2("The active project is shared")
                .P("Project Management, the report tabs, Project Equipment and Meetings all share one **active project**. Change the project on any of them and the others follow when you next open them - including the *Completed / Show Finished* checkbox, which flips automatically if the active project belongs to the other list.")
                .Tip("If a screen opens on a project you did not expect, it is because another screen set it. Just re-pick the project you want.")
                .H2("Pages reload when you revisit them")
                .P("Most pages reload their data each time you open them, so there is usually no Refresh button. The exceptions carry their own refresh control: **Pending Approvals**, **Assignment Management**, **Project Equipment** and the **Gantt** report all keep the data they loaded and give you a refresh button.")
                .H2("Light and dark theme")
                .P("**Settings > Appearance** switches between the light theme (white sidebar, teal accent) and the classic dark theme (navy sidebar). The choice is per user and per machine - it does not change what your colleagues see - and it is applied immediately, without restarting.")
                .Related(WelcomeId, "user-management", "settings-overview", "shortcuts")
                .Topic);

            // Describes signing in and licensing. No case in TopicIdForPage returns this id, so it
            // is reached through ById, Search or the Related lists of user-management,
            // analytics-sync, settings-branding and updates. The doubled backslash in the
            // Documents path is a C# escape and shows as a single backslash in the text.
            list.Add(new HelpTopicBuilder("signin", CatStart, "Signing in and licensing", "The sign-in window, passwords, and what the license file controls.", "login log in password activation license uid trial expired company id")
                .H2("Signing in")
                .Steps("Pick your name in the **USER** drop-down.", "Type your **PASSWORD**.", "Press **Sign In** (or just press Enter).")
                .Bullets("If you do not select a name you get *PLEASE SELECT A USER FROM THE LIST!*", "A wrong password shows *WRONG PASSWORD!* and clears the box.", "Passwords are stored securely, and a password set in an older version of the application keeps working.")
                .Note("Your role decides which items appear in the sidebar. Administrators and design managers receive all disciplines automatically, which is why they see every work item.")
                .H2("Changing user")
                .P("**Logout** at the top of the sidebar returns to the sign-in window, so the next person to sign in sees freshly loaded data.")
                .H2("Licensing and activation")
                .P("At start-up the application looks for a license file in `Documents\\ValvivelSchedulerLicense\\license.lic`. A valid license is invisible - the application simply starts. The license also identifies your **company**, which is what decides whether the Inventory, Quality Assurance and Meetings modules appear.")
                .Steps("If the copy is not activated you get *Your copy of this application is not activated* and the **ValvivelScheduler Activation** window opens.", "Copy the **UID** shown in that window and send it to `support@vendor.example`.", "Paste the license string you receive back and press **OK**. You will see the expiration date.", "The application closes after activation - start it again to load the new license.")
                .Note("Within the first 29 days after the first launch the window offers a free one-month trial license; afterwards it asks for the UID for a purchased license.")
                .Warn("Without a valid license the connection to ValvivelAnalytics is unavailable, so the equipment sync features cannot work even if the rest of the application starts.")
                .Related("navigation-roles", "updates", "user-management")
                .Topic);

            // Explains how to use the guide itself. Its statement that all typed words must appear
            // matches the Enumerable.All filter in Search. Its example query `excel import` splits
            // into two words there and gives project-excel a title score of 3.
            list.Add(new HelpTopicBuilder("using-help", CatStart, "Using this guide", "Search, F1, See-also links, Back/Forward and copying a topic.", "help f1 search shortcut guide manual documentation")
                .H2("Opening the guide")
                .Fields("F1", "Opens the guide **on the screen you are currently looking at**. Press it on Work Entry and you land on the Work Entry topic.", "Help in the sidebar", "Opens the guide on the welcome page.", "See also links", "Every topic ends with links to related topics - click them to follow a thread.")
                .H2("Finding something")
                .P("The search box above the topic tree searches **titles, summaries and the full body text** of every topic. All the words you type must appear, so `excel import` finds the import topic and nothing else. Press **Enter** to jump straight to the first result, or **Ctrl+F** from anywhere in the window to return to the search box.")
                .H2("Moving around")
                .Fields("Back / Forward", "Walk through the topics you have visited. Keyboard: **Alt+Left** and **Alt+Right**.", "Expand all", "Opens every section of the tree at once; press again to collapse.", "Copy topic", "Copies the topic as plain text to the clipboard - useful for pasting into an e-mail when answering a colleague.", "Esc", "Closes the guide.")
                .Note("The guide is a separate window, so you can leave it open beside the application and keep working.")
                .Related(WelcomeId, "shortcuts")
                .Topic);
        }

        #endregion

        #region Daily Work

        /// <summary>
        /// Appends the everyday topics: hour entry, its calendar and limits, both dashboards,
        /// approvals, assignments and messaging. They sort directly after the getting-started
        /// topics.
        /// </summary>
        private static void AddDailyWork(System.Collections.Generic.List<HelpTopic> list)
        {
            // TopicIdForPage maps ucWorkEntry here. The chain has two separate Tip calls, one
            // after the other. The keyword string ("timesheet", "overwork", "admin entry" and
            // others) feeds only the middle tier of Search, because the title alone decides the
            // top tier.
            list.Add(new HelpTopicBuilder("work-entry", CatDaily, "Work Entry - logging your hours", "Pick a project and work item, pick a date, enter hours and a description.", "timesheet log hours add work afford duration overwork revision detail admin entry")
                .P("Work Entry is the screen you use every day. It has four areas: the project selector at the top, the **Available Works** tree on the left, the **Log Work** form on the right, and the list of the selected day's entries underneath it.")
                .H2("Logging an entry")
                .Steps("Choose the project in **Project**. Tick **Show Finished** if the project is already closed - the box swaps the list to completed projects, it does not add them to the open ones.", "Find the work item. Type in **Search** to filter the tree by work name or drawing number, then select the **work row** - not the phase row above it.", "Click the day in the calendar. Today is selected by default.", "Enter the **Duration** in hours (one decimal is allowed, e.g. `1.5`) and/or minutes in 30-minute steps.", "Tick **Overwork** for overtime, and **Revision** if you are reworking a work item that is already marked completed.", "Type a **Work Detail** description - it is mandatory and limited to 300 characters.", "Press **Add Work**.")
                .Tip("Press **Enter** while the cursor is in the hours box to submit without reaching for the button.")
                .Tip("Right-click a previous entry and choose **Fill Entry** to re-load the form from it - project, hours and description are copied and the same work item is re-selected. It is the fastest way to log a continuation of yesterday's task.")
                .H2("The Log Work form field by field")
                .Fields("Duration (h / min)", "Hours 0-23 with one decimal, minutes in steps of 30. The total is hours + minutes/60.", "Overwork", "Marks the entry as overtime. It interacts with the weekly limit - see **Daily and weekly hour limits**.", "Revision", "Marks the entry as rework on a **completed** work item. Only shown if your company enables it.", "Work Detail", "Mandatory description, max 300 characters. This is what approvers read, so be specific.", "Admin Entry for User", "**Administrators only.** Tick it, pick a person, and the entry is logged on their behalf. Such entries are saved as **Approved** immediately and skip all daily and weekly limit checks.")
                .H2("Today's work affords list")
                .P("The list under the form shows the entries for the selected day: project, phase, work, detail, hours, status and - when relevant - the rejection reason.")
                .Bullets("Rows are colour-coded: grey = **Pending**, green = **Approved**, red = **Rejected**.", "The **Reject Reason** column only appears when the day actually contains a rejected entry.", "Right-click gives you **Delete Entry**, **Copy Detail** and **Fill Entry**.")
                .RuleBox("**Approved entries cannot be deleted** - you get *Approved work affords can not be deleted!* Ask your approver to remove it from **Pending Approvals** instead.")
                .H2("Which work items you can see")
                .P("Administrators always see every project and every work item. For everyone else it depends on the company setting **Work List Behaviour**: either only the work items assigned to you (the default), or the whole company work list. Your assigned disciplines also filter the tree.")
                .H2("What the columns show")
                .P("The tree columns follow your company configuration: **Discipline** appears only if enabled, and when drawing numbers are switched on the tree gains a **DrawingNumber** column and the name column is titled *DrawingName* instead of *WorkName*.")
                .H2("Reminders")
                .P("Three background reminders run while the application is open:")
                .Bullets("**After 18:10**, if you are not already on Work Entry, a prompt asks whether you want to log your day.", "**Mondays after 12:00**, a Windows notification tells approvers how many entries are waiting, and tells you if last week's hours are incomplete.", "**Daily after 15:00**, a notification tells you how many rejected entries you have.")
                .Related("work-entry-calendar", "work-entry-limits", "dashboard-engineer", "approvals", "statuses")
                .Topic);

            // Explains the calendar marks and the expected hours per day. The same expected-hours
            // table appears in settings-special-days, and report-person quotes the same rule.
            // Worked example of the rule as the text states it: with a daily target of 9, a half
            // day expects 4.5 hours and a holiday or weekend expects 0.
            list.Add(new HelpTopicBuilder("work-entry-calendar", CatDaily, "The Work Entry calendar and expected hours", "What the bold days, red circles and rings mean, and how the daily target is calculated.", "calendar bold red missing holiday half day weekend expected hours target marks")
                .P("The calendar is not only a date picker: it tells you at a glance which days are complete and which contain a problem.")
                .H2("Reading the marks")
                .Fields("Bold day number", "The day's expected hours are fully logged. Rejected entries do not count towards this.", "Red circle, red ring, red number", "That day contains at least one **Rejected** entry that needs re-entering.", "Blue ring", "Today.", "Filled circle", "The day you currently have selected.", "No mark", "Either the day is not fully logged yet, or nothing is expected on it (weekend or holiday), or it is in the future - future dates are never marked.")
                .H2("Expected hours per day")
                .Table(new[] { "Day type", "Hours expected" }, new[] {
                    new[] { "Normal working day", "The company work-hours-per-day value (typically 9, or 8.5 in some companies)" },
                    new[] { "Half day", "Half of that value" },
                    new[] { "Full holiday / special day", "Zero - the day is skipped entirely" },
                    new[] { "Saturday, Sunday", "Zero" }})
                .P("Holidays and half-days are maintained by an administrator in **Settings > Special Days**, and the daily target itself in **Settings > Duration Units > Work hours per day**.")
                .Note("The same expected-hours rule drives the engineer dashboard's compliance list and the *Missing Work Entries* panel on the Person report, so all three always agree.")
                .Warn("The **weekly** limit used when validating an entry is a flat *daily target x 5* and does **not** take holidays into account. In a week with a public holiday you may be asked to tick **Overwork** earlier than you would expect.")
                .Related("work-entry", "work-entry-limits", "settings-special-days", "settings-duration")
                .Topic);

            // Documents the daily and weekly limits. The text fixes the weekly limit at daily
            // target times five: a target of 9 gives the 45 hours in the keyword string, and a
            // target of 8.5 gives 42.5. The quoted messages in the validation table are literal
            // user-facing strings, so they read correctly only while the screens show the same
            // wording.
            list.Add(new HelpTopicBuilder("work-entry-limits", CatDaily, "Daily and weekly hour limits, Overwork and Revision", "The prompts you get when an entry exceeds the daily or weekly target, and when entries are split in two.", "overwork overtime limit warning split entry revision completed weekly 45 hours")
                .P("Work Entry protects the daily and weekly hour targets. The prompts below are normal, not errors.")
                .H2("The daily limit")
                .Bullets("**Today is still under the limit but the new entry would push it over** - you are asked whether to continue; the extra hours will be added as *Overwork*. On **Yes** the submission is saved as **two rows**: the part up to the limit as normal hours, the remainder marked as Overwork. That is expected behaviour, not a duplicate.", "**Today already meets or exceeds the limit** - you are asked whether to continue; the whole entry is saved as Overwork.")
                .H2("The weekly limit")
                .P("The weekly limit is the daily target multiplied by five. Rejected entries are excluded from the running total.")
                .Table(new[] { "Situation", "What you must do" }, new[] {
                    new[] { "Week already at or over the limit, **Overwork** not ticked", "Tick **Overwork** and submit again" },
                    new[] { "The entry would push the week over the limit, **Overwork** not ticked", "Tick **Overwork**" },
                    new[] { "Week still under the limit but **Overwork** ticked", "Untick **Overwork**" }})
                .H2("Revision - logging on a completed work item")
                .RuleBox("A work item marked **Completed** only accepts hours when **Revision** is ticked; a work item that is *not* completed refuses hours when **Revision** is ticked. The two messages are *Please select 'Revision' to enter afford for this work!* and *Please deselect 'Revision' to enter afford for this work!*")
                .P("It keeps original effort and rework apart, so revision hours can be told apart afterwards in the reports.")
                .H2("Other validation messages")
                .Table(new[] { "Message", "Cause" }, new[] {
                    new[] { "Please enter a detail about the work!", "The description box is empty" },
                    new[] { "It is not possible to enter a work afford for future...", "The selected date is in the future" },
                    new[] { "Select Work", "Nothing is selected in the work tree" },
                    new[] { "You have selected a folder! Please select a work under folder", "You selected a phase row, not a work row" },
                    new[] { "Please Enter A Valid Hour Value", "The hours box cannot be read as a number" },
                    new[] { "Please enter a duration for the work afford!", "Hours and minutes are both zero" }})
                .Note("Both `8.5` and `8,5` are accepted everywhere in the application - the decimal separator is adapted to your Windows locale automatically.")
                .Related("work-entry", "work-entry-calendar", "settings-duration")
                .Topic);

            // TopicIdForPage maps ucEngineerDashboard here. The compliance scan's figures fit
            // together: 30 working days at five per week is six weeks, which is the 42 calendar
            // days the text gives when no holidays fall in the range. Orange starts at 60% of
            // target, so with a 9-hour target a day turns orange at 5.4 hours.
            list.Add(new HelpTopicBuilder("dashboard-engineer", CatDaily, "Dashboard (engineers)", "Your personal workload snapshot: today/week/month hours, missing hours, assignments and project split.", "dashboard engineer personal compliance missing hours rejected weekly chart target")
                .P("Engineers get a personal dashboard. It answers three questions: *am I up to date with my hours*, *what is assigned to me*, and *where did my time go*.")
                .H2("The KPI cards")
                .Fields("TODAY'S HOURS", "Hours logged today against today's target. Green at or over target, orange from 60% of target, red below it.", "THIS WEEK", "Monday-to-Sunday total against the weekly target (daily target x 5).", "ACTIVE WORKS", "How many of your assignments are Pending or In Progress.", "HOURS THIS MONTH", "Calendar-month total.", "REJECTED AFFORDS", "All-time count of your rejected entries. Anything above zero needs re-entering, because rejected hours never count.")
                .H2("Hour Compliance - Last 30 Working Days")
                .P("The scan walks back through the calendar, skipping weekends and holidays, until it has examined 30 working days (up to 42 calendar days back). Each day whose logged hours are below its own expectation is listed with the exact number of missing hours, newest first. A **1/2** after a date means it was a half-day, so the target for that day is half the usual one.")
                .Steps("Read the summary on the right of the card: either *On track* in green, or *n day(s) under target* in red.", "Work down the red rows - each one tells you the date and how many hours are missing.", "Go to Work Entry, pick that date on the calendar, and log the missing hours.")
                .Note("Today only appears in the list if you have logged *some* hours and are still under target. A completely empty today is not flagged, so the card stays quiet until you have started logging.")
                .H2("My Active Assignments")
                .P("One row per open assignment: work name, project, status, deadline, a progress bar and *logged / estimated hours*. The left stripe is blue for **In Progress** and orange for **Pending**. Assignments are ordered by deadline, soonest first. If there are more than fit the card, the remainder is summarised in a *... and n more* line.")
                .H2("This Week - Daily Hours")
                .P("Seven bars, Monday to Sunday, with a dashed red target line. Today's bar is outlined in blue, weekend and holiday bars are grey, and the other bars are green when the day meets its expectation and amber when short.")
                .H2("Project Time Distribution - Last 30 Days")
                .P("A stacked bar plus a legend showing each project's hours and percentage share of your last 30 days.")
                .H2("This Week's Focus")
                .P("The same card managers see: work items **Starting This Week** and **Due This Week** across the company, with Budget and Actual columns. It shows the whole company, not only your own assignments.")
                .Note("Rejected entries are excluded from the KPI cards, the compliance scan, the weekly chart and the project distribution. There is no refresh button - navigate away and back to reload.")
                .Related("work-entry", "work-entry-calendar", "my-assignments", "dashboard-manager")
                .Topic);

            // TopicIdForPage maps ucDashboard here. The budget bar bands the text gives are teal
            // up to 80%, amber up to 100% and red above. For example, 85 actual hours against a
            // 100-hour budget is amber. Efficiency is Estimated divided by Actual, so 40 estimated
            // against 32 actual reads 125%.
            list.Add(new HelpTopicBuilder("dashboard-manager", CatDaily, "Dashboard (managers)", "Company-wide KPIs, project summary with budget bars, this week's focus, gauges and team workload.", "dashboard manager overview kpi active projects overdue pending approvals efficiency gauge workload")
                .P("Everyone except engineers sees the management dashboard: a company-wide snapshot with a drill-down into any single project.")
                .H2("The KPI cards")
                .Fields("ACTIVE PROJECTS", "Projects of your company that are not completed and not hidden from the dashboard.", "TOTAL WORKS", "All work items across those projects.", "IN PROGRESS", "Work items with an assignment in status *In Progress*.", "OVERDUE", "Incomplete work items whose end date is before today.", "PENDING APPROVALS", "Entries waiting for **your** approval. Team leaders, specialists and PMEs see the entries of their direct reports; design managers and administrators see both approval levels. Other roles show zero - that is not an error.")
                .H2("Project Summary")
                .P("One row per active project with two bars: works completed, and actual hours as a percentage of budget. Budget bar colours signal health - teal up to 80%, amber up to 100%, red above.")
                .Fields("Single-click a project", "Re-scopes the KPI cards and the gauges to that project. The first card becomes *COMPLETED WORKS*. Click the same row again to return to the overview.", "Double-click a project", "Jumps to **Reports > By Project** with that project already selected.")
                .Note("A project can be hidden from this list with **Visible in Project Summary** in the Edit Project dialog. Projects are shown unless explicitly hidden.")
                .H2("This Week's Focus")
                .P("Two grids - *Starting This Week* and *Due This Week* - with columns Work, Project, Start Date, End Date, Budget and Actual. The week runs Monday to Monday. Missing dates show a dash and an empty list shows *(none)*.")
                .H2("Overall Completion & Efficiency")
                .P("Two donut gauges. **Completion** is completed work items divided by total work items. **Efficiency** is Estimated divided by Actual, so **higher than 100% is good** - the work cost less than its budget. The arc stops at 100% but the centre text shows the true figure; a dash means nothing has been logged yet.")
                .H2("Team Workload - Approved Hours (Last 4 Weeks)")
                .P("Four Monday-based weekly bars; the current week is drawn lighter. Only entries whose status contains *Approved* are counted here.")
                .Warn("Rejected hours are excluded from every actual-hours figure and from the budget bars on this page.")
                .Related("dashboard-engineer", "report-project", "approvals", "project-edit")
                .Topic);

            // TopicIdForPage maps ucApproveWork here. The text separates Approve All, which has no
            // prompt, from Reject All, which asks for confirmation but records no reason. It links
            // to settings-refresh because the pending list refreshes on its own only through that
            // setting.
            list.Add(new HelpTopicBuilder("approvals", CatDaily, "Pending Approvals", "Approve or reject your team's hours, and review or correct the processed history.", "approve reject pending approvals reject reason approve all re-approve history team leader")
                .P("This is where approvers process the hours submitted by their direct reports. The page has two halves: the pending list on top, the **Approved / Rejected History** underneath.")
                .H2("Approving one entry at a time")
                .Steps("Review the row: user, project, phase, work, description, hours, the work item's planned start/end dates and the Revision / Overwork flags.", "Press **Approve** in the row. It disappears from the pending grid and appears at the top of the history grid as *Approved*.", "Or press **Reject**: the *Reject Work* dialog opens with the submitter, project, work and e-mail. Type a **Reject Reason** and press **Submit Rejection**.")
                .Note("Closing or cancelling the reject dialog aborts the rejection and leaves the entry pending. While a rejection is being saved the button reads *Rejecting...*")
                .Tip("The reason you type is shown to the submitter in the **Reject Reason** column on their Work Entry screen, so write something they can act on.")
                .H2("Bulk actions")
                .Fields("Approve All", "Approves **every row currently in the grid**, not just the selected one. There is no confirmation prompt, so check the list first.", "Reject All", "Asks for confirmation, then rejects every row in the grid. Bulk rejection captures **no reason text** - prefer row-by-row rejection when the submitter needs to know why.", "Refresh (arrow icon)", "Reloads both grids with the latest data.")
                .H2("What approving does besides changing the status")
                .Bullets("If the submitter has an assignment on that work item in status *Pending*, it is promoted to **In Progress** and its start date is stamped.", "The submitter sees the entry turn green on their Work Entry screen straight away.")
                .H2("The history grid")
                .P("Set a date range with the pickers, or use the **Last Week** / **Last Month** / **Last Year** buttons. The grid shows the same columns plus **Status** (green *Approved*, red *Rejected*) and **Reject Details**. Right-click a row for:")
                .Fields("Delete", "Removes the entry permanently. There is no undo.", "Re-Approve", "Reverses a rejection. Only acts on rows that are currently rejected.")
                .Warn("Inverted dates give *Check dates!* and the grid is not reloaded. Set the start date before the end date.")
                .H2("Whose entries you see")
                .P("Always your **direct reports** - one level down in the hierarchy. Team leaders, specialists and PMEs see first-level pending entries; design managers and administrators normally see both levels. Administrators also see their own processed entries in the history grid.")
                .Note("The pending list keeps the figures it loaded. It refreshes on its own only when automatic data refresh is enabled and the interval has elapsed - otherwise use the refresh button before making decisions. Column widths you drag are remembered for next time.")
                .Related("work-entry", "statuses", "user-management", "settings-refresh")
                .Topic);

            // TopicIdForPage maps ucAssignment here. The topic covers three tabs: Works, Controls
            // and Demands. The colour table has two cells per row, and its status names are the
            // same set listed in the assignment-status table of the statuses topic.
            list.Add(new HelpTopicBuilder("my-assignments", CatDaily, "My Assignments", "Work assigned to you, items you control, and the demands you raised.", "assignments works controls demands set completed set approved messaging deadline priority")
                .P("Your personal inbox, in three tabs. The number in each tab caption is a live counter.")
                .H2("Tab: Works")
                .P("The work items assigned to you, with project, work, who assigned it, priority, deadline, status and detail. The counter counts the ones that are *In Progress* or *Pending*.")
                .Steps("Select the row (a single-row list is selected for you automatically).", "Press **Set Completed** - the Work Detail window opens for review and you must confirm it.", "The status becomes **Employee Completed** and the lists refresh.")
                .Tip("**Double-click** a row to jump straight to Work Entry with that project and work item pre-selected.")
                .Fields("See Others", "Switches the list to everyone's open assignments across the company - read-only, so Messaging and Set Completed are hidden.", "See My Works", "Returns to your own list.", "Show Work Details", "Opens the work item's details.", "Messaging", "Opens the per-assignment chat.")
                .H2("Tab: Controls")
                .P("Assignments where you are the **controller**. Select a row and press **Set Approved**; the Work Detail window opens and, once confirmed, the status becomes **Controller Approved**.")
                .RuleBox("An item can only be controller-approved once it is **Employee Completed**. Approving something twice, or too early, is refused with an explanatory message.")
                .H2("Tab: Demands")
                .P("Requests you raised. Use the **Create New Demand** form to ask for work that does not exist yet.")
                .Steps("Choose the **DEPARTMENT** (if your company shows it) and the **PROJECT** - only open projects are listed.", "In **WORK**, either pick an existing work item or type a brand-new name.", "Set a **DEADLINE** in the future and a **PRIORITY**.", "Press **Create Demand**.")
                .P("The demand is created with status **Demand**, no assignee and no controller; a manager assigns it later in Assignment Management.")
                .Note("The Demands tab is hidden for design managers and administrators - they create and assign demands in Assignment Management instead.")
                .H2("Colour coding")
                .Table(new[] { "Cell", "Meaning" }, new[] {
                    new[] { "Green deadline", "In the future, or not set" },
                    new[] { "Red deadline", "Past due and the item is not closed" },
                    new[] { "Amber status", "Demand" },
                    new[] { "Grey status", "Pending or Closed" },
                    new[] { "Blue status", "In Progress" },
                    new[] { "Navy status", "Employee Completed" },
                    new[] { "Green status", "Controller Approved" }})
                .Tip("You get a Windows notification when new work is assigned to you, and an envelope icon marks rows with unread messages.")
                .Related("assignment-management", "messaging", "work-entry", "statuses")
                .Topic);

            // No screen type maps to messaging, so it is reached through Search or ById, or from
            // the Related lists of my-assignments and assignment-management. The text names four
            // sender roles, each tied to the screen or tab that opened the chat.
            list.Add(new HelpTopicBuilder("messaging", CatDaily, "Assignment messaging", "The per-assignment chat between the responsible engineer, the controller, the creator and administrators.", "messages chat message send assignment discussion notes")
                .P("Every assignment has its own conversation, so questions about a drawing stay attached to that drawing instead of disappearing into e-mail.")
                .H2("Using it")
                .Steps("Select an assignment and press **Messaging** (in My Assignments) or **Messages** (in Assignment Management).", "Type your message and press **Send** - or just press **Enter**.", "Close the window; the screen behind it refreshes its lists and unread markers.")
                .H2("Notes")
                .Bullets("Your messages are stamped with the role you opened the chat with: **Responsible** from the Works tab, **Controller** from the Controls tab, **Creator** from the Demands tab, **Admin** from Assignment Management.", "The window refreshes itself on a timer, so replies appear without any action from you.", "Empty messages are ignored, and **Ctrl+Enter** does not send.", "While a chat is open the application suppresses duplicate notification popups for that work item.")
                .Related("my-assignments", "assignment-management")
                .Topic);
        }

        #endregion

        #region Projects & Works

        /// <summary>
        /// Appends the project and work-item topics, and the user-management topic as well. Because
        /// that topic is built with CatProjects, it sorts in this category and not under CatAdmin.
        /// </summary>
        private static void AddProjects(System.Collections.Generic.List<HelpTopic> list)
        {
            // TopicIdForPage maps ucProjectManagement here. The Fields call lists toolbar and grid
            // actions as label and text pairs. The deletion warning quotes the screen's own
            // confirmation sentence literally.
            list.Add(new HelpTopicBuilder("project-management", CatProjects, "Project Management", "Create projects and maintain the work items inside them.", "add update project work items new work mark completed delete export worklist filter")
                .P("Sidebar item **Add/Update Project**. One screen for the whole life of a project: create it, fill it with work items by hand or from Excel, mark items and the project complete, and export the work list.")
                .H2("The toolbar")
                .Fields("Project", "Selects the project you are working on. This also becomes the application-wide active project.", "Show Completed", "Swaps the drop-down between open and completed projects.", "+ New Work", "Opens the new-work form. While it is open the button reads **Close Form**.", "Bulk Import", "Opens the Excel import panel. While open the button reads **Close Import**.", "Project menu", "**+ Add Project**, **Edit Project...**, **Delete Project**, **Set Completed**, **Set Not Completed**.")
                .H2("Creating and closing a project")
                .Steps("**Project > + Add Project**, type a name, press **Create Project**.", "Add work items - by hand or from Excel.", "When the project is finished use **Project > Set Completed**. It then only appears when **Show Completed** is ticked.")
                .Note("Two projects can carry the same name, so use a naming convention that keeps them apart.")
                .Warn("**Delete Project** removes the project and its dependent records. Treat completed projects as the normal way to retire a project; deleting is for mistakes.")
                .H2("The work item list")
                .P("Columns: ID, Phase, Discipline, Drawing Number, Name, Estimated Duration (or **Budget(hours)**), Start Date, End Date, Completed, Resource, Is Started and Activation ID. Columns your company has switched off are collapsed to zero width. Click a header to sort; click again to reverse.")
                .Fields("Filter card", "**Phase**, **Discipline** and **Resource** drop-downs (each with a *No Filter* entry) plus a **Search** box that matches the work name or drawing number. All of them apply together.", "Right-click a row", "**Update Work** - opens the edit dialog. With several rows selected it opens the bulk version.", "Double-click a row", "Same as Update Work, for a single row.", "Mark Completed / Mark Started", "Flags the selected work items.", "More menu", "**Mark Not-Completed**, **Mark Not-Started**, **Delete Selected**.", "Export menu", "**Export to Excel** (`ProjectWorks.xlsx`, the same layout as the import template so it can be re-imported) and **Export to TXT (MS Project)**.")
                .Warn("**Delete Selected** removes more than the work item: *Related Assignments, WorkAffords, Quality Assurance Reports will be deleted!* Logged hours disappear with the work item. PME users do not get the delete action at all.")
                .Note("When you import the MS-Project text export, set the delimiter to semicolon.")
                .Tip("The screen remembers the project you were last on. The drop-downs are briefly greyed out while the data loads.")
                .Related("project-works", "project-excel", "project-edit", "work-update", "phases-resources")
                .Topic);

            // Documents the manual New Work form. Its duplicate-check rule (phase plus drawing
            // number, or phase plus name when no drawing number exists) is the same one
            // project-excel says the import uses, so the two texts change together.
            list.Add(new HelpTopicBuilder("project-works", CatProjects, "Adding a work item by hand", "The New Work form, its required fields, and the duplicate check.", "new work add drawing estimated days budget scope additional resource is started activation id duplicate")
                .P("Press **+ New Work** on Project Management. Only the fields your company has enabled are shown.")
                .H2("The fields")
                .Fields("Phase", "Required when phases are enabled. Defined in **Administration > Phases**.", "Discipline", "Required when disciplines are enabled.", "Drawing No", "Optional identifier. When shown, it participates in the duplicate check and in searches.", "Name", "Required - the drawing or task name.", "Est. Days / Budget(hours)", "Required, numeric. The label follows your company's duration unit - days or hours (see **Duration Units and Work hours per day**).", "Start Date / End Date", "Planned dates. The start may not be later than the end - the pickers correct each other automatically.", "Resource", "Optional. The first entry is *-- Unassigned --*.", "Is Started", "Optional flag used when the started-job check is enabled.", "Activation Id", "Optional external identifier. It must be unique across work items.", "Scope / Additional", "The work item's type - contracted scope versus additional work.")
                .H2("Validation")
                .Table(new[] { "Message", "Cause" }, new[] {
                    new[] { "Please Enter Name", "The name is empty" },
                    new[] { "Please Enter Estimated Duration", "The budget field is empty" },
                    new[] { "Please Enter A Numeric Value For Estimated Duration", "The budget is not a number" },
                    new[] { "Please select a Folder!", "No phase chosen" },
                    new[] { "Please select a Discipline!", "No discipline chosen" },
                    new[] { "Start date cannot be later than end date!", "The dates are inverted" }})
                .H2("The duplicate check")
                .RuleBox("A work item is considered *the same* when its **Phase + Drawing Number** match an existing one (ignoring case and spacing). When there is no drawing number, **Phase + Name** is used instead. A match opens the **Conflict** dialog with **Update Existing**, **Skip Existing** and **Cancel**.")
                .P("This is the same check the Excel import uses, which is why re-importing a corrected sheet updates rows rather than duplicating them.")
                .Related("project-management", "project-excel", "work-update", "settings-duration")
                .Topic);

            // Documents spreadsheet import and export. The layout table's counts match the columns
            // listed in it: the short layout names 11 columns and the full layout names 13. The
            // import abort messages are quoted literally.
            list.Add(new HelpTopicBuilder("project-excel", CatProjects, "Importing and exporting work items with Excel", "The template, the column layouts, and every rule that can abort an import.", "excel import bulk upload template columns activation id conflict export xlsx download")
                .P("Bulk import is the fast way to create a project's work list. Rows are always imported into the **currently selected project** - the sheet carries no project column.")
                .H2("Importing")
                .Steps("Select the project on Project Management.", "Press **Bulk Import**, then **Download Template** and save the file. The budget column header is written as *Budget (Hours)* or *Estimated Days* to match your company's duration unit.", "Fill the template in. Row 1 is the header row; data starts on row 2.", "Press **Upload from Excel** and choose your `.xls`, `.xlsx` or `.xlsm` file.", "If existing work items match, choose **Update Existing**, **Skip Existing** or **Cancel** in the *Conflict* dialog.", "Success is confirmed with *Works added!*")
                .H2("Column layout")
                .P("Two layouts exist and the correct one is chosen for your company automatically. Use the downloaded template rather than building a sheet from scratch.")
                .Table(new[] { "Layout", "Columns" }, new[] {
                    new[] { "Short layout (11 columns)", "1 Phase, 2 Discipline, 3 Drawing Number, 4 Drawing Name, 5 Budget (Hours) / Estimated Days, 6 Start Date, 7 End Date, 8 Completed (`yes`), 9 Resource, 10 Is Started (`Yes`/`No`), 11 ActivationId" },
                    new[] { "Full layout (13 columns)", "1 JDOC, 2 WBS, 3 Sheet, 4 FolderName, 5 Discipline, 6 Title, 7 Subtitle, 8 Name, 9 Drawing Number, 10 estimate, 11 Start Date, 12 End Date, 13 Completed" }})
                .H2("Rules that stop an import")
                .Warn("**An empty budget cell aborts the whole import** - *There is an empty 'Budget(hours)' field!* - and nothing is saved. Fill every estimate cell before uploading.")
                .Warn("**Activation ID conflicts abort the import.** A duplicate inside the file gives *DUPLICATE ACTIVATION ID*; an id already used by a different work item gives *ACTIVATION ID CONFLICT*. Blank, whitespace and `0` all count as *no id*.")
                .Bullets("An unknown or blank discipline name attaches the work item to a discipline called **General**, created automatically if it does not exist.", "An unknown phase name leaves the work item without a phase - create the phase first in **Administration > Phases** if you want it grouped.", "An unknown resource name is added to the resource library, but the imported row itself ends up **without** a resource - re-assign it afterwards, or create resources before importing.")
                .Note("Whether an existing work item is updated or skipped is decided in the **Conflict** dialog that appears during the import, so you can review the choice on each import.")
                .H2("Exporting")
                .Fields("Export to Excel", "Writes `ProjectWorks.xlsx` using the same column layout as the template, so an export can be edited and re-imported.", "Export to TXT (MS Project)", "Writes `MSProjectExport.txt` - one line per work item with the task name, the first assignment's start date, the deadline, the duration and the assignee.")
                .Tip("Round-tripping is the easiest way to make a bulk change: export to Excel, edit the column you need, import again and choose **Update Existing**.")
                .Related("project-management", "project-works", "phases-resources", "settings-duration")
                .Topic);

            // No screen type maps here; project-management, analytics-sync and equipment-project
            // link to this topic. The text stresses that link and unlink changes stay pending
            // until Save Changes, and that the project list from the external server loads after
            // the dialog opens.
            list.Add(new HelpTopicBuilder("project-edit", CatProjects, "Edit Project and linking to ValvivelAnalytics", "Rename a project, hide it from the dashboard, and map it to an analytics project.", "edit project rename visible dashboard link valvivelweight analytics mapping unlink")
                .P("Open it with **Project > Edit Project...** on Project Management. The dialog has two tabs.")
                .H2("Tab: Project Details")
                .Fields("Project Name", "Rename the project. It may not be left blank.", "Visible in Project Summary", "Unticking it hides the project from the dashboard's Project Summary list without completing or deleting it. Useful for template or test projects.")
                .H2("Tab: Link to ValvivelWeight")
                .P("This maps a Scheduler project to a project in ValvivelAnalytics, which is what makes the equipment synchronisation possible. The banner at the top always tells you the current state of the link.")
                .Steps("Select one project in **Scheduler Projects (this company)** on the left - the project you opened the dialog for is already selected.", "Select one project in **ValvivelAnalytics Projects** on the right.", "Press **Link Selected ->**. If the analytics project is already linked elsewhere you are asked whether to move the link.", "Press **Save Changes** to store it. **Unlink Project** queues a removal the same way.")
                .Warn("Link and unlink changes are only **pending** until you press **Save Changes** - the lists show the pending state immediately, so what you see can differ from what has been saved. **Cancel** discards them.")
                .Note("After a new link is saved, inventory items you entered before the link existed are pushed to Analytics as *Pending*. This is best-effort: an Analytics outage never blocks the save.")
                .Note("ValvivelAnalytics runs on a separate server, so its project list loads a moment after the dialog appears. *Loading analytics projects...* is normal; *Could not load linking data* means the analytics server could not be reached.")
                .Related("project-management", "analytics-sync", "equipment-project", "dashboard-manager")
                .Topic);

            // Documents single and bulk editing of work items. The RuleBox ties Completed = Yes to
            // the Revision requirement that work-entry-limits describes, so both texts describe
            // the same rule.
            list.Add(new HelpTopicBuilder("work-update", CatProjects, "The Update Work dialog", "Editing one work item, and bulk-editing many.", "update work edit budget dates resource type completed is started bulk multiple")
                .P("Opened by right-clicking (or double-clicking) a work item in Project Management, or from the phase report. The dialog only shows the fields your company has enabled, so a shorter window is normal.")
                .H2("Editing one work item")
                .Fields("Phase / Discipline", "Move the work item to another phase or discipline.", "Drawing Number / Name", "The name is required.", "Activation ID", "Free text, always shown.", "Estimated Duration (days) / Budget (hours)", "Required and numeric. Both `8.5` and `8,5` are accepted.", "Start Date / End Date", "Once you change one, the other is constrained so the range stays valid.", "Resource", "Includes a *-- Unassigned --* option.", "Type", "**Scope** or **Additional**.", "Completed", "**Yes** / **No**.", "Is Started", "**Yes** / **No**, when the started-job check is enabled.")
                .P("Press **Save Changes** to store it. Closing the window without saving discards everything.")
                .RuleBox("Setting **Completed = Yes** changes how hours can be logged: from then on Work Entry requires the **Revision** tick for that work item, and refuses entries without it.")
                .Note("The phase report picks up the new values the next time you open it.")
                .H2("Bulk editing")
                .P("Select several work items and open the dialog: the title becomes **Bulk Update Work** and only **Phase** and **Discipline** can be edited. Name, budget, drawing number, dates, resource, type and completed are all disabled. **Save Changes** applies the chosen phase and discipline to every selected item.")
                .Note("In bulk mode the disabled fields still show a value, but it is not applied - ignore them.")
                .Related("project-management", "project-works", "work-entry-limits", "report-phase")
                .Topic);

            // TopicIdForPage maps ucAssignmentManagement here. The validation table lists six
            // message and cause pairs. The priority table maps 1 to 4 to named levels and lets any
            // other value fall into Normal, so a priority of 0 or 5 reads as Normal by this table.
            list.Add(new HelpTopicBuilder("assignment-management", CatProjects, "Assignment Management", "Create assignments and edit, re-assign, re-date or delete them in bulk.", "assignment management assign controller deadline priority department status save changes bulk grid")
                .P("The manager's grid. Everything except priority can be edited directly in the grid; changes are collected and written when you press **Save Changes**.")
                .H2("Creating an assignment")
                .Steps("Press **+ New Assignment** to open the form area.", "Pick the **Project**. Narrow the work list with the **Work Status Filter** radios - **All**, **Unassigned** or **Assigned** - then pick or type the **Work**.", "Pick **Assigned To**, optionally a **Controller** (*Not Set* means none), and set a **Deadline** or tick **Not Set**.", "Set **Priority** and **Department** if your company shows them.", "Press **+ Add Assignment**. New assignments start in status **Pending**.")
                .Table(new[] { "Validation message", "Cause" }, new[] {
                    new[] { "Please select a project.", "No project chosen" },
                    new[] { "Please select or type a work name.", "No work item chosen" },
                    new[] { "Please select an employee.", "No assignee chosen" },
                    new[] { "Deadline must be a future date.", "A past deadline without **Not Set**" },
                    new[] { "Priority must be 1 or higher.", "Priority left at zero" },
                    new[] { "Work is already assigned to this user!", "The same work item is already assigned to that person" }})
                .H2("Editing in the grid")
                .Fields("Assigned To / Controller / Department", "In-cell drop-downs.", "Deadline", "Click the cell to open a calendar. **Clear Deadlines** blanks the deadline on all selected rows.", "Status", "Click the cell to open the **SET STATUS** picker: *In Progress*, *Pending*, *Employee Completed*, *Controller Approved*, *Demand*, *Closed*.", "Priority", "Read-only here - it can only be set when the assignment is created.", "Save Changes", "Saves every edited row. The button turns red as soon as there are unsaved changes.")
                .Tip("**Save Changes** also saves the cell you are still editing, so you do not have to click away from an open drop-down first.")
                .Warn("Navigating away without saving loses the edits - the red button is your reminder.")
                .H2("The rest of the toolbar")
                .Fields("Refresh (arrow icon)", "Clears the grid filters and reloads everything with the latest data.", "Finished Projects", "Makes the form's project drop-downs list completed projects.", "Closed Assignments", "Includes closed assignments in the grid. The choice is remembered between sessions.", "Search tasks", "Live filter on the task/work name **or** the assignment type.", "Messages", "Opens the chat for the single selected row.", "Delete", "Deletes the selected assignments after confirmation.")
                .H2("Work Details panel")
                .P("Clicking any grid row loads that row's project and work item into the left **Work Details** panel, together with the saved **Email** and **Control List** (max 300 characters). Edit them and press **Save Details**.")
                .Note("The panel follows the row you last clicked - check the Project/Work boxes before pressing Save Details.")
                .H2("Priority colours")
                .Table(new[] { "Value", "Meaning" }, new[] {
                    new[] { "1", "Critical (red)" },
                    new[] { "2", "High (orange)" },
                    new[] { "3", "Medium (yellow)" },
                    new[] { "4", "Low (blue)" },
                    new[] { "other", "Normal (grey)" }})
                .Note("Rows can be dragged to reorder them visually, but that order is **not saved**. A deadline before today is shown red unless the item is Closed or Controller Approved. Column widths and header filters are remembered between sessions.")
                .Related("my-assignments", "messaging", "meeting-notes", "user-management")
                .Topic);

            // TopicIdForPage sends the library, folder and resource screens all to this one id.
            // The phase codes BD, BE, DE and PS are repeated from concepts and report-phase.
            list.Add(new HelpTopicBuilder("phases-resources", CatProjects, "Administration - Phases and Resources", "Maintain the phase list that work items are grouped under, and the resource library.", "administration phases folders resources library add delete rename")
                .P("Sidebar item **Administration** hosts two list editors as tabs. Both lists belong to your company, and both are reloaded each time you switch tabs.")
                .H2("Phases")
                .P("Phases are the stages work items are grouped under - typically `BD`, `BE`, `DE` and `PS`. Their exact names matter to the phase report charts, which look for those four codes. Some grids label the phase column **Folder**.")
                .Steps("Type the name in **Phase Name** and press **Add Phase**.", "To rename: right-click the row, choose **Update**, edit the name, press **Update**.", "To remove: select the row and press **Delete Selected**.")
                .RuleBox("A phase cannot be deleted while work items still use it: *This folder contains work items. Please delete them first.* Move the work items to another phase first, using bulk **Update Work**.")
                .H2("Resources")
                .P("Resources are the optional owners of a work item - an external supplier, a machine, a sub-team. They appear in the **Resource** field on work items and as a filter on the phase report.")
                .Steps("Type the name in **Resource Name** and press **Add Resource**.", "Right-click a row and choose **Update** to rename it.", "Select a row and press **Delete Selected** to remove it.")
                .Warn("Deleting a resource does **not** check whether work items still use it. Re-assign those work items first, or they are left without a resource.")
                .Tip("Resources are shared by every project of the company, so keep the naming consistent - it is what the phase report's Resource filter groups by.")
                .Related("project-works", "report-phase", "project-excel")
                .Topic);

            // TopicIdForPage maps ucUserManagement here. The RuleBox repeats the role ranking
            // given in navigation-roles. The warning explains that Delete Selected only
            // deactivates users, which the text says keeps historical hours attached.
            list.Add(new HelpTopicBuilder("user-management", CatProjects, "User Management", "Create users, set roles, disciplines and assign rights, and build the reporting hierarchy.", "users add user edit user password status role can assign hierarchy master child active inactive")
                .P("Four tabs: **Current Users**, **Add User**, **Edit User** and **Hierarchy**. Visible to design managers and administrators.")
                .H2("Current Users")
                .P("Lists ID, Name, Status, Can Assign, Is Active and Custom ID, with active users first. Buttons: **Set Active**, **Set Inactive**, **Delete Selected**.")
                .Warn("**Delete Selected does not erase the account** - it sets the user inactive, exactly like **Set Inactive**. Records are kept so historical hours and approvals stay intact.")
                .H2("Adding a user")
                .Steps("On **Add User**, enter **Name**, **Password**, an optional **Custom ID**, and choose a **Status** (Engineer, TeamLeader, DesignManager, Specialist, PME).", "Add the user's disciplines: pick one and press **Add**; **Remove Selected** takes one off again.", "Press **Create User**.")
                .Note("Name, password and status are required. Administrator cannot be granted from this screen.")
                .H2("Editing a user")
                .Fields("Select User", "All users, including inactive ones.", "Password", "Always shown empty. **Leave it empty to keep the current password**; type something to replace it.", "Status", "Changes the role, and therefore the sidebar the user sees.", "Can Assign", "Gives a non-manager access to **Assignment Management**. It is forced on for administrators and design managers.", "Assigned Disciplines", "Controls which work items the user sees in Work Entry when the work list is restricted.")
                .Note("The built-in **Administrator** account cannot be edited, deleted or deactivated.")
                .H2("Building the hierarchy")
                .P("The hierarchy decides **who approves whose hours** - approvers only ever see their direct reports.")
                .Steps("On **Hierarchy**, choose a **Master**.", "Choose a **Child** - the list already excludes the master and anyone already under them.", "Press **Add Relation**. Use **Delete Selected** to remove a relation.")
                .RuleBox("The master's role must outrank the child's: **Engineer < TeamLeader / Specialist / PME < DesignManager < Administrator**. Otherwise you get *Relation is not valid!*")
                .Tip("If an approver complains that a colleague's hours never reach them, the missing link is almost always here. Both drop-downs only offer **active** users.")
                .Related("navigation-roles", "approvals", "signin", "assignment-management")
                .Topic);
        }

        #endregion

        #region Reports

        /// <summary>
        /// Appends the reports topics, starting with the overview that the other report topics link
        /// back to.
        /// </summary>
        private static void AddReports(System.Collections.Generic.List<HelpTopic> list)
        {
            // TopicIdForPage maps ucReports here. The first table maps the tab captions
            // ByProject1, ByProject2, ByPerson, ByDate and ByGantChart to reports; the same
            // captions appear in the titles of the individual report topics. The second table
            // explains which hour statuses each report counts, and the statuses topic and faq
            // repeat this.
            list.Add(new HelpTopicBuilder("reports-overview", CatReports, "Reports - overview", "The five report tabs, which is which, and why two reports can disagree.", "reports tabs overview which report refresh approved rejected difference numbers dont match")
                .P("The Reports module has five tabs. Each tab has its own filters and its own definition of *actual hours*, which is the single most common source of confusion - so start here.")
                .H2("Which tab is which")
                .Note("Each tab opens the report listed below. The heading **inside** the report always confirms which one you are in.")
                .Table(new[] { "Tab caption", "The report you get", "Heading inside" }, new[] {
                    new[] { "ByProject1", "Phase / progress control report", "Reports - Phase" },
                    new[] { "ByProject2", "Project budget-versus-actual report", "Reports - Project" },
                    new[] { "ByPerson", "Person report", "Reports - Person" },
                    new[] { "ByDate", "Date report", "Reports - Date" },
                    new[] { "ByGantChart", "Gantt chart", "Reports - Project Gantt Chart" }})
                .H2("Who sees which tab")
                .P("Design managers, administrators and PMEs see all five tabs; in some companies the other roles see them too. Otherwise only the **Person** report is shown.")
                .H2("Why the totals differ between tabs")
                .P("Each report answers a different question, so each one counts a different set of hour entries. That means the same project can legitimately show a different *actual* figure in two reports.")
                .Table(new[] { "Report", "Which entries are counted" }, new[] {
                    new[] { "Phase, Project (on screen)", "Everything **except Rejected** - so pending hours are included" },
                    new[] { "Person, and the Project Excel export", "**Approved only**, and limited to you and your subordinates" },
                    new[] { "Date", "**Everything** - approved, pending and rejected, for every user in the company" },
                    new[] { "Gantt percentage", "**Approved only** (but the bars are drawn from all entries)" }})
                .Tip("If a manager and an engineer disagree about a project total, check which report each of them is reading before looking for a data problem.")
                .H2("Things that apply to every tab")
                .Bullets("**The Completed checkbox is a switch, not an addition** - it swaps the project list between open and completed projects.", "**Date presets** are always relative to today: *Last Week* = 7 days back, *Last Month* = 30 days, *Last Year* = 365 days.", "**Days and hours** are converted with the company work-hours-per-day value.", "**Every Excel and PDF export is saved to your Desktop** - there is no Save-As dialog anywhere in Reports.", "A report keeps the figures it loaded, so switching tabs alone does not refresh them. Re-pick the project, change a date, or use the report's own refresh action to be sure you are looking at current data.", "The tab you were last on is re-selected when you reopen Reports, and the project selection is shared with the rest of the application.")
                .Related("report-phase", "report-project", "report-person", "report-date", "report-gantt", "report-exports")
                .Topic);

            // TopicIdForPage maps ucReportByPhase here. Worked example of the planned rule as
            // written: a 10-day budget planned over 20 days, checked 5 days after start, gives 10
            // × 5 ÷ 20 = 2.5 planned days. The same item counts the full 10 once the As of Date
            // passes its end or it is completed.
            list.Add(new HelpTopicBuilder("report-phase", CatReports, "Reports - Phase (tab ByProject1)", "Progress control as of a chosen date: planned versus actual per phase and discipline.", "phase report progress as of date planned actual bd be de ps charts est from actual pdf export")
                .P("The progress-control report. Everything on it is computed **as of** the date you choose, which makes it the report to use for a monthly progress review.")
                .H2("The filters")
                .Fields("Project / Completed", "The project, and the switch between open and completed projects.", "Project Start", "Read-only: the earliest start date among the project's work items.", "As of Date", "**The cut-off for the whole page.** Actual hours logged after this date are ignored, and the planned percentages are computed to this date. Remembered between sessions.", "Phase / Discipline / Resource", "Grid filters, each with a *No Filter* entry. All three apply together.", "Project Overall", "A one-line summary: Planned, Actual and Efficiency for the whole project.")
                .H2("The view toggles")
                .Fields("Show Tables", "The work item grid fills the screen. This is the default.", "Graphs - Planned / Graphs - Actual", "The charts fill the screen instead: a summary chart across the four engineering phases, plus one chart per phase broken down by discipline. Each chart has a **Planned** (orange) and an **Actual** (blue) series, labelled in whole percent on a fixed 0-100% axis.")
                .H2("The grid")
                .P("Columns: Activation ID, Phase, Discipline, Dwg No, Drawing Name, Budget, Actual, Planned %, Actual %, Start, End, Resource, Status and a **Details** button. Right-click a row and choose **Update** to edit the work item (single row only; not available to engineers).")
                .Fields("Budget", "The work item's estimated duration, shown in hours or days according to your company setting.", "Actual", "The hours logged up to the **As of Date**, converted to the display unit. Rejected entries are not counted.", "Planned %", "*Actual / Budget* - the share of the budget consumed. Calculated by the program, read-only, and worked out fresh each time the report loads.", "Actual %", "A free field you fill in yourself to record the real progress of the work. It is shown back exactly as you typed it and is there for information only - it does not change Planned %, the project overall figures or any chart. Blank until you enter something.", "Status", "*Completed* (green) when the work item is marked completed and hours exist, *In Progress* (orange) when hours exist but it is not marked, and a dash when nothing has been logged up to the As of Date.", "Details", "Opens the **Work Afford Details** window listing the individual entries behind the Actual figure.")
                .H2("Editing Actual %")
                .Steps("Type the progress figure into the **Actual %** cell of each relevant row. The **Save Changes** button turns red as soon as anything is edited.", "Press **Save Changes**. Confirmation is *Updated successfully.* and the button returns to green.")
                .Warn("Edits live only in the grid until you save. Switching to a chart view hides the button but the edits are still pending; navigating away loses them. Engineers cannot edit this column at all.")
                .H2("How the chart percentages are built")
                .Fields("Planned", "For each work item: the full budget if it is completed or if the As of Date is past its end date; a straight-line time-proportional share of the budget while it is in progress; zero before its start date or if it has no dates. These are summed per phase/discipline group and divided by the group's total budget.", "Actual", "The full budget for completed work items, and the logged hours for everything else, again summed per group and divided by the group's budget.")
                .Warn("Only work items whose phase is named exactly `BD`, `BE`, `DE` or `PS` appear in the phase charts. Items in other phases still appear in the grid. If a chart looks empty, check your phase names in **Administration > Phases**.")
                .Tip("For an efficiency figure per work item - budget against what the work actually cost - use the **Project** report instead.")
                .H2("Exports")
                .Fields("Export with PDF selected", "`<Project>_ChartsReport.pdf` on your Desktop: the works table first, then the charts across the following pages.", "Export with Excel selected", "`<Project>_<timestamp>_WorksReport.xlsx` on your Desktop, with a **Works** sheet and a **Charts** sheet holding the five charts as pictures.", "Users Export Dist. Sheet", "The distribution (*Tevziat*) sheet for the **whole calendar month** containing the As of Date - not just that day.")
                .Tip("The export always reflects what is currently in the grid, including the active Phase / Discipline / Resource filters and the As of Date.")
                .Note("If the Excel export fails, close every open Excel window and try again - the export uses Excel itself, so a dialog open in another workbook blocks it.")
                .Related("reports-overview", "report-project", "work-update", "phases-resources", "report-exports")
                .Topic);

            // TopicIdForPage maps ucReportByProject here. Efficiency is Estimated divided by
            // Actual and is shown only for completed items. For example, 40 estimated against 50
            // actual gives 80%, which is neither green (100% or better) nor red (below 80%). The
            // export file name pattern matches the row in the report-exports table.
            list.Add(new HelpTopicBuilder("report-project", CatReports, "Reports - Project (tab ByProject2)", "Budget versus actual per work item, with efficiency and who spent the hours.", "project report efficiency budget actual metric days hours user distribution breakdown export excel copy")
                .P("The commercial view of a project: what each work item was budgeted, what it actually cost, how efficient it was, and which people spent the hours.")
                .H2("Filters and toolbar")
                .Fields("Project / Completed", "The project, and the open-versus-completed switch.", "From / To", "The date window for **Actual** hours. Inverted dates give *Check dates!*", "Last Week / Last Month / Last Year", "Date presets relative to today.", "First Entry", "Read-only: the date of the oldest hour entry on this project.", "Metric: Days / Hours", "The display unit for Estimated and Actual, including the column headers. The choice is saved for you and reloads the report.", "Project Overview", "When ticked, the charts and the user list show project-wide figures. Clicking a grid row unticks it and drills down to that work item; re-tick it to go back.", "Copy", "Copies the whole grid to the clipboard as tab-separated text.", "Export Excel", "Builds the formal Excel report.")
                .Tip("The first time you open a project the **From** date jumps to that project's oldest entry, so you see the full history. After that your own date edits are respected.")
                .H2("The KPI cards")
                .Fields("Efficiency", "Total Estimated / total Actual as a percentage. Above 100% means the project is running under budget. A dash means nothing has been logged.", "Total Days / Total Hours", "The sum of Actual across all listed work items.", "Works", "How many work items are listed.", "Completed", "How many of them are marked completed.")
                .H2("Works Overview grid")
                .P("Columns: Phase, Discipline, Work, Estimated, Actual, Efficiency, Status and a **View ->** details button.")
                .Bullets("**Efficiency** is only calculated for work items marked **Completed** - otherwise the cell shows a dash. Green means 100% or better, red means below 80%.", "**Status** is *Completed*, *In Progress* (not marked completed but hours exist) or a dash (nothing logged).", "**View ->** opens the **Work Afford Details** window with the individual entries - person, date, hours, description and status.")
                .H2("Drilling into a work item")
                .Steps("Click a row in the grid.", "**Performance - Estimated vs Actual** shows that work item's two bars, **User Distribution** becomes its donut, and **User Breakdown** lists each person's share.", "Tick **Project Overview** again to return to the project-level picture.")
                .Note("Work items that share the same name inside one project are combined in these two panels, so give drawings names that tell them apart.")
                .H2("How the figures are built")
                .Bullets("**Estimated** is the work item's budget, converted to the chosen metric.", "**Actual** is the sum of hours in the From/To window, **excluding rejected entries**. The To date is included in the range.", "**Working %** in the user breakdown is that person's hours divided by the work item's total hours.")
                .Warn("The **Excel export counts approved entries only**, and for non-administrators only your own and your subordinates' entries. A project with unapproved timesheets therefore shows a **larger Actual on screen than in the exported file**. Approve the pending hours first if the two must match.")
                .Note("The export file name carries the window and the metric: `<Project>_<from>_<to>_Metric-<Days|Hours>.xlsx`, on your Desktop.")
                .Related("reports-overview", "report-phase", "afford-details", "report-exports")
                .Topic);

            // TopicIdForPage maps ucReportByPerson here. The text says this tab counts approved
            // hours only, which agrees with the counting table in reports-overview. It also says
            // only the top five projects get their own pie slice.
            list.Add(new HelpTopicBuilder("report-person", CatReports, "Reports - Person (tab ByPerson)", "One person's hours by project and work item, the team ranking, and missing timesheets.", "person report user hours distribution missing work entries user overview tevziat export copy table")
                .P("The one report tab that is available to everyone. It answers *where did this person's time go* and *who has not filled in their timesheet*.")
                .H2("Filters")
                .Fields("Person", "Administrators see everyone in the company; everyone else sees themselves and their subordinates. Inactive users are included so historical hours stay reachable.", "From / To", "The date range. Defaults to the last 30 days.", "Last Week / Last Month / Last Year", "Presets relative to today.", "Export Excel", "One block per person with their work items and totals, written to your Desktop.", "Users Export Dist. Sheet", "The distribution (*Tevziat*) sheet - available in companies that use it. One row per entry with employee number, type, project, task, date and hours.")
                .H2("The four panels")
                .Fields("Project Distribution", "List plus pie chart of the selected person's hours per project, with percentages. Only the **top five projects** get their own pie slice - the rest are merged into *Others*, while the list always shows every project.", "Works Done by Person", "The entry-level audit trail: phase, discipline, project, drawing number, work, hours and date - one row per entry.", "User Overview (all users in range)", "Every user's total hours in the range, highest first. Active users with no hours are listed with zero.", "Missing Work Entries", "Every user/day combination where the logged hours are below that day's expectation, with the shortfall in red.")
                .Fields("KPI cards", "**Total Work Hours**, **Projects Worked**, **Work Entries** and **Range (Days)**.", "Copy Table", "Each card has its own button that copies that card's rows to the clipboard.")
                .H2("Important: this tab counts approved hours only")
                .Warn("Every figure here comes from **approved** entries. Pending hours count as *not entered*, so they show up in **Missing Work Entries** and are absent from the totals. Chase approvals before chasing people.")
                .P("Missing hours use the same expectation rule as everywhere else: zero on weekends and full holidays, half on half-days, otherwise the company daily target.")
                .Note("Every day of the range is checked for every active user, so a long range across a large team produces a very long list and takes noticeably longer to build.")
                .Related("reports-overview", "work-entry-calendar", "settings-special-days", "approvals")
                .Topic);

            // TopicIdForPage maps ucReportByDate here. The text says this report counts every
            // status for every user, and that it opens empty until a date changes or a preset
            // button is pressed.
            list.Add(new HelpTopicBuilder("report-date", CatReports, "Reports - Date (tab ByDate)", "Company-wide hours per project in a date range, regardless of person.", "date report company wide hours per project pie breakdown copy table")
                .P("The widest-scoped report: how many hours the whole company logged per project in a date range.")
                .H2("Using it")
                .Steps("Set **From** and **To**, or press **Last Week** / **Last Month** / **Last Year**.", "Read **Total Work Hours** and the **Project Breakdown** table; the pie chart shows the visual split.", "Press **Copy Table** to paste the breakdown into Excel or an e-mail.")
                .Tip("The tab opens **empty** - nothing is loaded until you change a date or press a preset button. Press **Last Month** to populate it.")
                .H2("What is counted")
                .Warn("This report counts **every** entry - approved, pending and rejected - for **every** user in the company. It therefore normally shows a **higher total** than the Person report for the same window: use it for volume, not for approved effort.")
                .Bullets("The whole From/To range is inclusive.", "Percentages are project hours divided by the total.", "The pie shows the top five projects individually and merges the rest into *Others*; the table lists every project.", "There is no Days/Hours toggle here - the figures are raw hours.", "There is no Excel or PDF export on this tab, only **Copy Table**.")
                .Related("reports-overview", "report-person", "report-project")
                .Topic);

            // TopicIdForPage maps ucReportByGantChart here. Worked example of the % column as
            // described: 12 approved hours against a 2-day budget at 9 hours per day (18 hours)
            // gives 66.7%. A completed item is forced to 100, and values above 100 are capped.
            list.Add(new HelpTopicBuilder("report-gantt", CatReports, "Reports - Project Gantt Chart (tab ByGantChart)", "Planned bars against the days work was actually logged, with status and completion percentage.", "gantt chart timeline planned actual bars zoom reload overdue not started delayed")
                .P("The timeline view. The planned bar for each work item is drawn above the days on which hours were actually logged, so slippage is immediately visible.")
                .H2("Using it")
                .Steps("Pick the **Project** (tick **Completed Projects** for finished ones).", "Leave **From Date** / **To Date** as offered - they are auto-fitted to the full span of the project's planned and actual dates - or narrow them to focus on a period.", "Read the grid for exact dates and status; read the chart for the visual comparison.", "Use the mouse wheel to scroll, **Ctrl + wheel** to zoom the timeline, and the bottom scrollbar to pan across time.", "Press **Reload** after someone else has entered or approved hours - this report keeps the data it loaded.")
                .H2("The grid")
                .P("Columns: Task Name, Category, Planned Start, Planned End, Actual Start, Actual End, Status and **%**.")
                .Fields("Actual Start", "The date of the **first** entry, of any status.", "Actual End", "The date of the last entry - but only shown once the work item is marked completed.", "%", "Approved hours divided by the budget in hours, capped at 100. A completed work item is forced to 100.", "Status", "*Completed*, *In Progress* (any hours logged), *Overdue Start* (planned start is in the past and nothing logged) or *Not Started*.", "Category", "The work item's type, falling back to its phase, then its discipline, then *General*.")
                .H2("Reading the chart")
                .Bullets("The upper bar is the **planned** range.", "Underneath it, **one bar per logged entry**, placed on the day the hours were logged and as wide as the hours it represents - so you can see exactly which days work happened on.", "Bar colours: green *on time*, red *delayed* (unfinished and past the planned end), steel blue *early* (completed before the planned end).", "A dashed orange **Today** line marks the current date.", "The status bar at the bottom summarises tasks, completed, in progress, delayed and average completion.")
                .Note("The **date filter applies to the chart and the status-bar counters only** - the grid always lists every work item of the project.")
                .Warn("The percentage counts **approved hours only**, while the bars and the Actual Start/End dates include **every** entry. A rejected entry therefore draws a bar without moving the percentage.")
                .Note("This tab has no export. For something printable, use the PDF or Excel export on the **Phase** report.")
                .Related("reports-overview", "report-phase", "statuses")
                .Topic);

            // No screen type maps here; report-project, statuses and report-phase link to it. The
            // text describes a read-only list in which rejected rows are shown but excluded from
            // the Actual total.
            list.Add(new HelpTopicBuilder("afford-details", CatReports, "Work Afford Details window", "The individual hour entries behind an Actual figure.", "details view entries afford details copy table rejected tooltip")
                .P("Opened from the **Details ->** / **View ->** button on the Phase and Project reports. It is a read-only breakdown of every hour entry behind one work item.")
                .H2("What it shows")
                .Fields("Info bar", "The project and work item the entries belong to.", "Columns", "**Details**, **Hours**, **Date**, **Person** and **Status**.", "Status colours", "Green *Approved*, red *Rejected*, amber *Pending*.", "Copy Table", "Copies the whole table - including the rejected rows - to the clipboard, ready to paste into Excel or an e-mail.")
                .Tip("Rejected rows are drawn on a light-red background and carry the tooltip *Rejected - not included in the Actual total*. Hover one when the numbers do not add up.")
                .Note("Nothing can be edited, approved or deleted here - it is purely informational.")
                .Related("report-project", "report-phase", "statuses")
                .Topic);

            // The file-name table gives one pattern per export and quotes placeholders such as
            // `<Project>` literally. These patterns must match the ones quoted in report-phase and
            // report-project.
            list.Add(new HelpTopicBuilder("report-exports", CatReports, "Exports, copying and printing", "Where export files land, what Copy Table does, and what to do when an export fails.", "export excel pdf desktop copy table clipboard print failed excel open")
                .H2("Where files go")
                .Warn("**Every Excel and PDF export in Reports is saved to your Desktop.** There is no Save-As dialog, and an existing file with the same name is overwritten. The confirmation dialog shows the full path.")
                .Table(new[] { "Export", "File" }, new[] {
                    new[] { "Phase report, PDF", "`<Project>_ChartsReport.pdf`" },
                    new[] { "Phase report, Excel", "`<Project>_<yyyyMMdd_HHmm>_WorksReport.xlsx`" },
                    new[] { "Project report, Excel", "`<Project>_<from>_<to>_Metric-<Days|Hours>.xlsx`" },
                    new[] { "Person report, Excel", "`PersonBasedReport_<from>_<to>_Metric-Hours.xlsx`" },
                    new[] { "Distribution sheet", "`TevziatBilgileri_<from>_<to>_<timestamp>.xlsx`" },
                    new[] { "Project work list", "`ProjectWorks.xlsx` / `MSProjectExport.txt` (you choose the folder)" }})
                .H2("Copy Table")
                .P("Where a report offers **Copy** or **Copy Table**, it copies the rows as tab-separated text. Paste directly into Excel and the columns line up, or into an e-mail for a quick answer. It always copies the whole table, not the selected row.")
                .H2("When an export fails")
                .Bullets("*Export failed! Excel might be open or not responding* - close **every** open Excel window and try again. The export uses Excel itself, so a dialog left open in another workbook blocks it.", "Check the date range first: a start date later than the end date is refused with *Please check selected dates!* or *Start date cannot be greater than end date!*", "The exported numbers can legitimately differ from the screen - see **Reports - overview** for which report counts which entries.")
                .Note("There is no print function. Export to PDF and print that, or take a screenshot of a chart view.")
                .Related("reports-overview", "report-phase", "report-project", "report-person")
                .Topic);
        }

        #endregion

        #region Inventory

        /// <summary>
        /// Appends the inventory topics. The overview comes first, and the remaining topics follow
        /// the build order it describes.
        /// </summary>
        private static void AddInventory(System.Collections.Generic.List<HelpTopic> list)
        {
            // No screen type maps here directly, because ucEquipment goes to equipment-project.
            // The three-tab list and the three-step build order point to equipment-system,
            // equipment-library and equipment-project, which follow in this method.
            list.Add(new HelpTopicBuilder("inventory-overview", CatInventory, "Inventory - overview", "The three tabs, the order to build things in, and how the catalog relates to a project.", "inventory equipment overview tabs catalog project equipment system category")
                .P("The Inventory module tracks equipment: a company-wide **catalog** of equipment types, and a per-project list of how many of each item goes where. It is enabled per company, so not every installation has it.")
                .H2("The three tabs")
                .Fields("Project Equipment", "The per-project list - what goes on this vessel, in what quantity, at which position. This is where you spend most of your time.", "Equipment List", "The company-wide catalog of equipment types, editable in place.", "Equipment System", "The classification tree: categories and their subcategories. Everything else hangs off this.")
                .H2("Build it in this order")
                .Steps("**Equipment System** - create the categories and their subcategories.", "**Equipment List** - fill in the catalog of equipment types under those categories (or let the project screen and the imports create them for you).", "**Project Equipment** - pick the project and add the items it needs, with quantities and positions.")
                .Note("Each tab reloads its rows every time you return to it, so changes made elsewhere - including deletions - show up as expected.")
                .Tip("Amber save buttons marked with a dot mean you have **unsaved edits**. Project Equipment warns you before discarding them; the other screens do not.")
                .Related("equipment-system", "equipment-library", "equipment-project", "analytics-sync", "inventory-cleanup")
                .Topic);

            // TopicIdForPage maps ucEquipmentSystem here. The warning quotes the category-delete
            // confirmation literally and says deleting a category removes catalog and project rows
            // beneath it.
            list.Add(new HelpTopicBuilder("equipment-system", CatInventory, "Equipment System - categories and subcategories", "Define the two-level classification that all equipment hangs off.", "equipment system category subcategory add delete classification")
                .P("A two-panel screen: categories on the left, the subcategories of the selected category on the right.")
                .H2("Building the tree")
                .Steps("Type a name in **New category** and press **Add Category** (Enter works too).", "Select the new category in the left list.", "Type a name in **New subcategory** and press **Add Subcategory**. Repeat for each one.")
                .Bullets("Names are trimmed and may not be blank.", "Duplicate category names are refused; duplicate subcategory names within the same category are refused case-insensitively.", "Adding a subcategory requires a selected category first - otherwise you get *Please select a category first!*")
                .H2("Deleting")
                .Warn("**Deleting a category removes more than the category.** The confirmation says *Selected records and related data (Equipments List and Project Equipments) will be deleted!* - it removes the catalog equipment and the project inventory rows under that category. There is no undo.")
                .P("Deleting subcategories only removes the subcategories themselves, after a confirmation.")
                .Related("inventory-overview", "equipment-library", "equipment-project")
                .Topic);

            // TopicIdForPage maps ucEquipmentList here. The message table pairs literal save
            // results with their meanings, and the Cleanup Inventory action it names leads to the
            // inventory-cleanup topic.
            list.Add(new HelpTopicBuilder("equipment-library", CatInventory, "Equipment Library (Equipment List tab)", "The company-wide equipment catalog, edited in place.", "equipment list library catalog brand model weight fire class filter columns save changes cleanup")
                .P("One row per equipment type, shared by every project in the company. Edit cells directly and press **Save Changes**.")
                .H2("The columns")
                .Fields("Equipment System", "The category - a drop-down.", "Sub-Category", "A drop-down, restricted to the subcategories of the chosen category.", "General Description", "The equipment name.", "Brand, Model, Notes", "Free text.", "Watertightness, Clear Opening (HxB), Cutout (HxB), Fire Class, Weight", "Technical attributes, free text.")
                .H2("Editing")
                .Steps("Edit the cells you need. The save button turns amber and gains a dot as soon as anything changes.", "Press **Save Changes** - only the changed rows are written.")
                .Table(new[] { "Message", "Meaning" }, new[] {
                    new[] { "There are no pending changes to save.", "Nothing was edited" },
                    new[] { "The equipment records were updated successfully.", "All good - the button returns to green" },
                    new[] { "... failed to update ... the other n records were updated successfully.", "Partial failure - check the values in the failed row" },
                    new[] { "FAILED TO UPDATE EQUIPMENT RECORDS! PLEASE CHECK VALUES!", "Nothing was saved" }})
                .H2("The toolbar")
                .Fields("Search box", "Live free-text filter across description, brand, model, notes and the technical columns. It applies together with the per-column filters.", "Filter Columns", "Choose which optional columns are visible. The choice is saved per user.", "Delete Selected", "Deletes the equipment rows containing the selected cells, after confirmation.", "Cleanup Inventory...", "Opens the bulk cleanup dialog - see **Inventory Cleanup**.")
                .Warn("Each tick in the **Filter Equipment** dialog is saved immediately, so tick the columns you want before closing it - closing with nothing ticked leaves those optional columns hidden.")
                .Note("New equipment is not typed into this grid - it is created from the Project Equipment tab, from the Excel import, or by the Analytics sync. Column widths are remembered per user.")
                .Related("equipment-system", "equipment-project", "inventory-cleanup")
                .Topic);

            // TopicIdForPage maps both ucEquipment and ucEquipmentProject here. The save-rules
            // table contrasts rows that are skipped with the missing-category case, which aborts
            // the whole save. The three-way delete prompt is listed as label and meaning pairs.
            list.Add(new HelpTopicBuilder("equipment-project", CatInventory, "Project Equipment", "The per-project equipment list: quantities, positions, drawings and orders.", "project equipment quantity pose number position sill height has drawing is ordered import excel picker")
                .P("Pick a project and maintain its equipment list. The grid is the working surface; everything else on the screen supports it.")
                .H2("Adding equipment")
                .Steps("Choose the project in **Project :**. (This is the shared active project, so it may already be set.)", "Type in the empty row at the bottom of the grid. Either start typing in **Equipment Name** and **double-click** a suggestion in the picker popup - which links the row to an existing catalog item - or pick a **Category**, then a **Sub Category**, then type a brand-new name and its attributes, which creates a new catalog entry when you save.", "Fill in **Quantity**, **Pose Number**, **Position**, **Sill Height Ab Finished Deck**, and tick **Has Drawing** / **Is Ordered** as needed.", "Press **Save Changes**.")
                .Tip("The picker popup matches on description **or** brand and shows the full attribute set, so you can confirm you are picking the right variant before double-clicking.")
                .Note("The Sub Category drop-down will not open until a Category is set. Picking an equipment name refills brand, model, notes, weight and the technical columns from the catalog entry, and marks the row as edited.")
                .H2("Save rules")
                .Table(new[] { "Rule", "What happens" }, new[] {
                    new[] { "New equipment with a blank name", "The row is skipped: *Some records were not saved due to missing information.*" },
                    new[] { "New equipment without a category", "**The whole save aborts** and the cursor is parked on that row's Category cell" },
                    new[] { "Quantity zero or less", "The row is skipped" },
                    new[] { "The same equipment twice in one save", "The rows are merged and the quantities added together" },
                    new[] { "Editing catalog columns on an existing item", "The change is written back to the shared catalog, and mirrored to the linked analytics item if there is one" }})
                .Warn("Editing brand, weight, name or category on a row changes the **shared catalog entry**, which affects every other project using that equipment. Create a new item instead when only this project differs.")
                .H2("Deleting rows")
                .P("Select the rows and press **Delete Selected**. If any of them are linked to ValvivelAnalytics you get a three-way prompt:")
                .Fields("Yes", "Delete from **both** Scheduler and Analytics.", "No", "Delete from Scheduler **only**, keeping the analytics item (it will then show as unsynced again).", "Cancel", "Do nothing.")
                .H2("Excel import")
                .Steps("Press **Excel Template** and save `ImportProjectEquipmentExcelTemplate.xlsx`.", "Fill it in and press **Import From Excel**, then choose the file.", "The result reports how many catalog items were added and how many rows were linked to the project.")
                .Note("Categories and subcategories missing from the sheet are created automatically. Rows that already exist for the same project, equipment and pose number are skipped.")
                .H2("The rest of the toolbar")
                .Fields("Search :", "Free-text filter across every visible column, including quantity and position.", "Bring Items From ValvivelAnalytics", "Two-way synchronisation - see **Synchronising with ValvivelAnalytics**.", "Filter Columns", "Choose which optional columns are shown; saved per user.", "Refresh (arrow icon)", "Reloads the latest data. With unsaved edits you are warned first, because refreshing discards them.")
                .Related("analytics-sync", "equipment-library", "equipment-system", "project-edit")
                .Topic);

            // No screen type maps here; equipment-project, project-edit, inventory-overview and
            // inventory-cleanup link to it. The steps describe upload before download, and the
            // Pending state of items sent to the external server.
            list.Add(new HelpTopicBuilder("analytics-sync", CatInventory, "Synchronising with ValvivelAnalytics", "How Bring Items From ValvivelAnalytics works, what Pending means, and what the link is.", "analytics valvivelweight sync bring items pending link project accept weight")
                .P("Project Equipment can exchange items with ValvivelAnalytics (ValvivelWeight). The two systems are joined at two levels: the project is linked to an analytics project, and each item then keeps a link to its counterpart there.")
                .H2("Running the sync")
                .Steps("Select the project and press **Bring Items From ValvivelAnalytics**. The button reads *Importing...* while it runs.", "**Items go up first** - equipment you entered while the project was still unlinked is sent up as *pending* weight items. Items that already exist there with the same name and brand are **adopted** (linked) rather than duplicated.", "**Then items come down** - every weight item on the linked vessel is brought in: missing catalog equipment is created with the note *Imported from ValvivelAnalytics*, and a project row is added. Rows that already exist for the same project, equipment and position are skipped.", "Read the summary: catalog items added, rows linked to this project, and items sent up as pending.")
                .Note("If the project has no link yet you are offered the chance to create one; answering Yes opens **Edit Project** on its mapping tab, and the import retries automatically once you save the link.")
                .H2("What Pending means")
                .P("An item you send up arrives in ValvivelAnalytics marked **Pending** until someone there accepts it. Accepting it does not break the connection between the two records - they stay linked, which is why later edits and deletions can be kept in step.")
                .Note("An item name that ends in `(Pending)` comes from older data; the marker is not part of the real name and such items are matched and linked rather than duplicated.")
                .H2("Things worth knowing")
                .Bullets("Only items entered here are ever sent up. Items that came down from ValvivelAnalytics are not sent back.", "Categories created by the import get an ` (Analytics)` suffix, so imported groups stay distinguishable from the ones you created by hand.", "Rows that already exist are updated in place, never duplicated; only genuinely new rows are sent.", "If the sync fails you get *Could not import from ValvivelAnalytics* and your data is left untouched.")
                .Warn("ValvivelAnalytics runs on a separate server and access to it comes with your license. If the license is missing or that server cannot be reached, the sync cannot run.")
                .Related("equipment-project", "project-edit", "signin", "inventory-cleanup")
                .Topic);

            // No screen type maps here. The text requires the typed word DELETE in capitals and a
            // fresh preview before the delete unlocks. Its bullets list the conditions that
            // re-lock it.
            list.Add(new HelpTopicBuilder("inventory-cleanup", CatInventory, "Inventory Cleanup", "Clear project inventory in bulk, keeping only the projects you protect. Cannot be undone.", "cleanup delete inventory bulk wipe preview keep projects purge unused catalog")
                .P("Opened with **Cleanup Inventory...** on the Equipment Library tab. It clears the project inventory of **every project except the ones you tick**, and can optionally purge catalog rows and categories that are left unused.")
                .Warn("This is the most destructive action in the application and **cannot be undone**. Always run a preview, and read it, before typing the confirmation word.")
                .H2("Using it safely")
                .Steps("In **Keep the inventory of these projects**, tick every project whose inventory must survive. Use the search box, or **Reset to default 2** for the built-in defaults, or **Untick all** to start over.", "Decide on the two purge options: **Also delete Equipment catalog rows that become unused** and **Also delete Equipment Systems / Sub-Categories left empty** (both ticked by default).", "Press **Preview** and read the report: which projects are kept, how many records would be deleted from each list, the analytics items that would lose their link, and the projects being emptied.", "Type `DELETE` in capitals in the confirmation box - this is what unlocks the button.", "Press **Delete Inventory** and confirm the final summary (it defaults to *No*).", "The result lists how many records were deleted from each list. Reopen the Inventory screens to see it.")
                .H2("Safety mechanisms")
                .Bullets("The delete button only unlocks when a preview has been run, the plan is not empty, and the typed word matches exactly.", "**Any** change to the ticks or the options throws the plan away and re-locks the button - so you can never delete a plan you have not previewed.", "Ticked projects are always visible and sorted to the top; the search and the *hide empty* filter can never hide a protected project from you.", "Categories can only be purged together with equipment, so a surviving equipment row can never point at a deleted category.", "If anything goes wrong the whole operation is undone and nothing at all is deleted.")
                .Note("ValvivelAnalytics is never touched - but any item there that loses its link to this application shows as pending again. The preview counts those for you.")
                .Related("equipment-library", "equipment-project", "analytics-sync")
                .Topic);
        }

        #endregion

        #region Quality & Meetings

        /// <summary>
        /// Appends the quality-assurance and meetings topics, which share one category.
        /// </summary>
        private static void AddQualityAndMeetings(System.Collections.Generic.List<HelpTopic> list)
        {
            // TopicIdForPage maps ucQaChecklistTabPage here. The text calls checklists "subjects",
            // and its Copy/Paste tip describes cloning a checklist line by line through the
            // clipboard.
            list.Add(new HelpTopicBuilder("qa-checklists", CatQuality, "Quality Assurance - checklists", "Build the reusable checklist templates that QA reports are based on.", "quality assurance qa checklist subject items template copy paste clone")
                .P("A QA report is always based on a **checklist** - this screen calls them *subjects*. Build the checklist once, then every inspection reuses it.")
                .H2("Creating a checklist")
                .Steps("Open **Quality Assurance > Checklist**.", "Type a name in **New Subject** and press **Add Subject** (Enter works too).", "**Double-click** the new subject to open its item list.", "In the Checklist window, type an item name and press **Add**. Repeat for each item.")
                .Fields("Search", "Live filter of the subject list.", "Copy", "Copies every item name of the open checklist to the clipboard, one per line.", "Paste", "Creates one item per clipboard line.", "Delete Selected", "Removes the selected items, or the selected subjects on the main list.", "Checklist drop-down", "Switch to another subject without closing the window.")
                .Tip("**Copy / Paste is the fast way to clone a checklist**: open the source subject, press Copy, switch the **Checklist** drop-down to the target subject, press Paste.")
                .H2("Rules")
                .Bullets("Names are trimmed and may not be blank; duplicates within the same scope are refused.", "Checklists are per company and sorted by name.")
                .Warn("**Deleting a checklist subject also deletes the historical reports built on it** - the confirmation says *The subject and its historical checklist items will be deleted.* Rename instead of deleting when you only want to adjust the wording.")
                .Related("qa-reports", "inventory-overview")
                .Topic);

            // TopicIdForPage maps both ucQAReport and ucQaReportTabPage here. The three
            // required-selector messages and the author-only delete message are quoted literally.
            list.Add(new HelpTopicBuilder("qa-reports", CatQuality, "Quality Assurance - reports", "Record an inspection against a checklist, and browse the report history.", "qa report create report items controlled note checked by delete author")
                .P("The **Report** tab lists the completed QA reports of a project and is where new inspections are started.")
                .H2("Creating a report")
                .Steps("Press **Create Report**.", "Confirm the **Project**, choose the **Work** item being inspected, and choose the **Checklist**.", "For each row, add a **Note** and tick **Is Controlled** where the item passed.", "Press **Save Report**. The report is stamped with your name and the current date and time.")
                .Note("You can type an extra row at the bottom of the item grid - a new item name typed there is added **permanently** to that checklist's item library, not just to this report.")
                .Bullets("All three selectors are required: *Please select a project!*, *Please select a work item!*, *Please select a subject!*", "Rows with a blank item name are ignored.")
                .H2("Browsing and opening reports")
                .Fields("Project Filter", "Chooses whose reports are listed; it pre-selects the project you used last.", "Report History", "Columns **Work**, **Checklist**, **Checked By** and **Date**, oldest first. **Double-click a row** to open the read-only **Report Items** window.", "Report Items window", "Shows **Name**, **Note** and **Controlled** as a green *Yes* / red *No* pill, with un-controlled items listed first so failures are at the top.", "Delete Selected", "Deletes the selected report.")
                .RuleBox("**Only the person who created a report can delete it** - otherwise you get *Reports can be deleted only by the user who created them.*")
                .Note("A saved report cannot be edited. To correct a result, delete it (as its author) and create it again.")
                .Related("qa-checklists", "project-management")
                .Topic);

            // TopicIdForPage maps ucMeetings here. The RuleBox quotes the message shown when notes
            // are opened for an unsaved meeting.
            list.Add(new HelpTopicBuilder("meetings", CatQuality, "Meetings", "The register of project meetings.", "meetings meeting list date project summary notes open notes save changes delete")
                .P("A grid of meetings per project. Each row is one meeting; the notes live one click deeper.")
                .H2("Recording a meeting")
                .Steps("Pick the project in **Project** - or **(All Projects)** to see every meeting.", "Type into the new row at the bottom: **Meeting Name**, **Date** (click the cell for a date picker), **Project** and a one-line **Summary / Note**. New rows are pre-filled with the selected project and today.", "Press **Save Changes**. The button reads **Save Changes *** while there are unsaved edits.", "Click **Open Notes** on the saved row to record the meeting's notes and actions.")
                .RuleBox("You cannot open notes for an unsaved meeting: *You cannot open meeting notes without saving the meeting.* Save the row first.")
                .H2("The rest of the screen")
                .Fields("Show Finished Projects", "Switches the project list to completed projects. Meetings of a completed project open **read-only**.", "Delete Selected", "Deletes the selected meetings **and their notes**, after confirmation.", "Column filters", "Each column header offers its own filter; they apply together with the project filter.")
                .Note("Engineers get this screen read-only: the grid cannot be edited and the save/delete buttons are hidden. Column widths are remembered per user.")
                .Related("meeting-notes", "assignment-management")
                .Topic);

            // No screen type maps here; it is reached from meetings, assignment-management and the
            // Related lists. The text says Action notes create or update Pending assignments and
            // need a responsible person, which ties it to the statuses table where Pending lists
            // "saving an Action meeting note".
            list.Add(new HelpTopicBuilder("meeting-notes", CatQuality, "Meeting Notes and automatic assignments", "Capture notes, decisions and actions - and turn actions into assignments automatically.", "meeting notes action decision information responsible due date assignment import excel")
                .P("Opened with **Open Notes** on a meeting row. Each note has a type, and **Action** notes become real assignments.")
                .H2("Recording notes")
                .Steps("Type the **Note** text.", "Choose the **Type**: **Action**, **Decision** or **Information**.", "For an Action, pick a **Responsible** person and a **Due Date**.", "Press **Save Changes**.")
                .RuleBox("An **Action** note **requires** a responsible person; otherwise the row is rejected with *The following rows have 'Action' as Type but no Responsible*. Notes with empty text are never saved.")
                .H2("Actions become assignments")
                .Warn("Saving an **Action** note automatically creates an assignment for that person on the project, with status **Pending** and the note's due date as the deadline. If a matching assignment already exists, its deadline is updated instead of creating a duplicate. Changing a note's type away from Action **removes** the linked assignment.")
                .P("This is what makes meeting minutes actionable: the person sees the item in **My Assignments** without anyone re-typing it.")
                .H2("Import From Excel")
                .P("Creates both assignments and meeting notes from a sheet. Duplicate notes and duplicate assignments are skipped and reported, and Action rows without a responsible person are refused - everything else is saved.")
                .H2("Read-only situations")
                .P("The save, delete and import buttons are hidden and the grid is read-only when the meeting belongs to a **completed project**, or when you are signed in as an **Engineer**.")
                .Note("If the responsible person has since been deactivated the cell shows blank - pick someone else while the note is still open.")
                .Related("meetings", "my-assignments", "assignment-management")
                .Topic);
        }

        #endregion

        #region Administration

        /// <summary>
        /// Appends the settings topics and the updates topic. They sort after every other category
        /// except reference.
        /// </summary>
        private static void AddAdministration(System.Collections.Generic.List<HelpTopic> list)
        {
            // TopicIdForPage maps ucSettings here. The scope table has seven rows, matching the
            // "seven cards" in the text, with three cells per row.
            list.Add(new HelpTopicBuilder("settings-overview", CatAdmin, "Settings - overview", "What is company-wide, what is per user, and where each setting lives.", "settings preferences configuration company wide per user cards overview")
                .P("Settings is visible to design managers and administrators. It has seven cards, and the most important thing to understand is **who a change affects**.")
                .H2("Company-wide versus personal")
                .Table(new[] { "Card", "Scope", "Saved when" }, new[] {
                    new[] { "Display Preferences", "Company - everyone sees the change", "Immediately on each toggle" },
                    new[] { "Work List Behaviour", "Company", "Immediately on selection" },
                    new[] { "Special Days", "Company", "Immediately" },
                    new[] { "Duration Units / Work hours per day", "Company", "Units immediately; work hours need **Save**" },
                    new[] { "Company Logo", "Company", "On upload" },
                    new[] { "Data Refresh", "Per user and machine", "Immediately" },
                    new[] { "Appearance (theme)", "Per user and machine", "Immediately" }})
                .Warn("There is **no overall Save button and no undo**. Most switches take effect the moment you click them, and company-wide switches change what all of your colleagues see.")
                .Note("The first time this screen is opened for a company, every setting starts at the default shown below.")
                .Related("settings-display", "settings-worklist", "settings-refresh", "settings-special-days", "settings-duration", "settings-branding")
                .Topic);

            // The summary's "ten switches" matches the ten rows of the table, and each row gives
            // the setting, its effect and its default.
            list.Add(new HelpTopicBuilder("settings-display", CatAdmin, "Settings - Display Preferences", "The ten switches that show or hide columns and fields across the application.", "display preferences columns visible discipline phase drawing number resource revision workid department priority")
                .P("Each switch shows or hides a field across every screen that uses it. Use them to strip the interface down to the fields your company actually fills in.")
                .Table(new[] { "Setting", "What it changes", "Default" }, new[] {
                    new[] { "Show Department on assignments", "The Department column and field on the assignment screens", "On" },
                    new[] { "Show Priority on assignments", "The Priority column and field on the assignment screens", "On" },
                    new[] { "Design Manager sees all work", "A design manager sees every user's hour entries rather than only their own scope - this widens the Pending Approvals list", "On" },
                    new[] { "Show Discipline on work entry", "The Discipline column in the Work Entry tree and the field on work-item forms", "On" },
                    new[] { "Show Phase on projects", "The phase (folder) level on the project screens and forms", "On" },
                    new[] { "Show Drawing No. in worklist", "Adds the drawing number column, and renames the name column to *DrawingName*", "Off" },
                    new[] { "Show Resource panel", "Shows or hides the Resource field on work items", "Off" },
                    new[] { "Require started-job check", "Enables the *Is Started* flag on work items and its check when logging work", "Off" },
                    new[] { "Show Revision checkbox", "The Revision tick in Work Entry - without it, rework cannot be distinguished", "On" },
                    new[] { "Show WorkId in Project Mgmt", "The work id column in Project Management and in the Excel export", "On" }})
                .Tip("Hiding a field never deletes anything - the values are kept and reappear if you switch the field back on.")
                .Related("settings-overview", "work-entry", "project-works", "assignment-management")
                .Topic);

            // Describes the two work-list options and marks assigned-only as the default. The tip
            // sends readers to assignment-management because a missing assignment is the cause the
            // text names first.
            list.Add(new HelpTopicBuilder("settings-worklist", CatAdmin, "Settings - Work List Behaviour", "Whether users see only their own assigned work items, or the whole company work list.", "work list behaviour assigned only full list scope visibility")
                .P("A company-wide choice that decides what the **Available Works** tree on Work Entry contains for non-administrators.")
                .Fields("Show only items assigned to the user", "**The default.** Only items directly assigned to the user appear in their work list. Combined with the user's disciplines, this keeps the tree short and prevents hours being logged on the wrong drawing.", "Show the full work list (all items)", "All company work items are visible regardless of assignment. Use this when your teams work flexibly and creating an assignment for every drawing would be overhead.")
                .Note("Administrators always see everything, whichever option is selected.")
                .Tip("If an engineer reports *I cannot find my drawing*, the usual cause is a missing **assignment** rather than this setting - check Assignment Management first.")
                .Related("settings-overview", "work-entry", "assignment-management", "user-management")
                .Topic);

            // Gives automatic refresh as on by default with a 60-second interval. Its list of
            // affected screens differs from the four-screen list in navigation-roles and faq by
            // naming the report tabs.
            list.Add(new HelpTopicBuilder("settings-refresh", CatAdmin, "Settings - Data Refresh", "Automatic background polling and its interval.", "data refresh interval seconds polling automatic reload")
                .P("Some screens keep the data they loaded and refresh it in the background. This card controls that, per user and per machine.")
                .Fields("Enable automatic data refresh", "Turns background polling on or off. Default **on**.", "Interval (seconds)", "How old the data may be before the screen refreshes it. Default **60**.")
                .Note("Unticking the box disables the interval; ticking it again restores the value you last saved.")
                .P("The screens affected are the ones that keep their loaded data: **Pending Approvals**, **Assignment Management** and the report tabs. They all also give you a manual refresh action, which is what to use when you need certainty rather than convenience.")
                .Tip("On a slow connection, raising the interval (or switching polling off) makes the application feel noticeably lighter - you just have to press refresh yourself.")
                .Related("settings-overview", "approvals", "assignment-management", "reports-overview")
                .Topic);

            // Documents holidays and half days. The expected-hours table matches the one in
            // work-entry-calendar. The Note repeats the daily target × 5 weekly limit from
            // work-entry-limits.
            list.Add(new HelpTopicBuilder("settings-special-days", CatAdmin, "Settings - Special Days (holidays and half-days)", "Mark company holidays and half working days so missing-hour calculations stay correct.", "special days holidays half day non working weekend turkish official holidays missing hours")
                .P("Special days are treated like weekends and excluded from missing-hour calculations. Maintaining them is the single most effective way to stop the application reporting false missing hours.")
                .H2("Adding a day")
                .Steps("Pick the date. Days that are already marked are highlighted red in the picker's calendar.", "Tick **Half day (1/2 target)** if it is a half working day rather than a full holiday.", "Optionally type a **LABEL** - a name such as the holiday's name.", "Press **Add**. The list shows the newest first: a navy accent bar for full holidays, an amber bar and a **1/2 HALF DAY** pill for half-days.")
                .Fields("Remove", "Removes the day selected in the list.", "Add Turkish official holidays", "Bulk-adds the official holidays for the **year of the currently picked date**, including the religious holidays computed from the lunar calendar.")
                .Note("Adding a date that is already listed **overwrites** its label and half-day flag rather than duplicating it. The bulk loader only adds missing days, so your customised entries are left alone.")
                .Warn("Religious-holiday dates computed from the lunar calendar can differ by a day from the official calendar in some years. Check them against the official calendar after a bulk add.")
                .H2("What they affect")
                .Table(new[] { "Day type", "Hours expected" }, new[] {
                    new[] { "Full special day", "Zero, exactly like a weekend" },
                    new[] { "Half day", "Half the company daily target" },
                    new[] { "Saturday / Sunday", "Always zero" }})
                .P("This rule drives the Work Entry calendar marks, the engineer dashboard's compliance list and the *Missing Work Entries* panel on the Person report.")
                .Note("The **weekly** limit that Work Entry validates against is a flat *daily target x 5* and does not account for holidays.")
                .Related("settings-duration", "work-entry-calendar", "dashboard-engineer", "report-person")
                .Topic);

            // The text gives work hours per day as 1 to 24 in steps of 0.5, which is 47 possible
            // values. Conversion example: a 2-day budget at 8.5 hours per day displays as 17
            // hours. The text also warns that saved budgets are not recalculated when the value
            // changes.
            list.Add(new HelpTopicBuilder("settings-duration", CatAdmin, "Settings - Duration Units and Work hours per day", "Whether budgets are shown in days or hours, and the conversion value behind it.", "duration units days hours work hours per day conversion budget 8.5 9 hours")
                .P("Durations are always **recorded in days**. This card decides how they are *displayed*, and what one day is worth in hours.")
                .H2("Duration Units")
                .Fields("Days", "Budget and Actual columns are labelled and displayed in days.", "Hours", "The same values are converted using the company work-hour value and labelled in hours.")
                .Note("Changing the unit takes effect the next time a report is opened. The **Project** report additionally lets each user flip Days/Hours on screen for themselves.")
                .H2("Work hours per day")
                .P("The conversion value, between 1 and 24 in steps of 0.5. Typical values are **9.0** or **8.5** depending on the company. Unlike the other switches, this one needs an explicit **Save**.")
                .Warn("**Changing this value does not recalculate work items that are already saved.** Only entries and conversions made from now on use the new figure, so budgets entered earlier will read differently in hours than they did before the change.")
                .P("This value is used everywhere: report conversions, exports, the daily and weekly targets in Work Entry, the missing-hour calculations, and the Gantt completion percentage.")
                .Tip("Set it once, at the start, and leave it alone. If it must change, note the date of the change so old reports can be interpreted.")
                .Related("settings-overview", "concepts", "work-entry-limits", "reports-overview")
                .Topic);

            // The backup steps name a Documents sub-folder, and the doubled backslash is a C#
            // escape for one backslash. The file-name pattern quotes `<timestamp>` literally.
            list.Add(new HelpTopicBuilder("settings-branding", CatAdmin, "Settings - Backup, Company Logo and Appearance", "Export company data, set the logo, and choose the light or dark theme.", "backup xml export logo upload png theme light dark appearance")
                .H2("Backup")
                .Steps("Press **Backup now**.", "An XML file named `Scheduler_Backup_<timestamp>.xml` is written to `Documents\\SchedulerBackups`.", "Windows Explorer opens on the folder and the card shows the date and location of the last backup.")
                .P("The file contains the current company's hour entries, work items, projects and users (including the user password field and disciplines). Work items are exported with both their hour and day equivalents.")
                .Warn("This is a **data export for archiving or reporting, not a full system backup**, and it is saved on this computer. It contains employee data, so keep it somewhere safe and do not leave it on a shared machine. Ask your IT administrator about scheduled system backups.")
                .H2("Company Logo")
                .P("**Upload logo...** accepts JPG, PNG and BMP. The logo appears in the top-left corner of every screen and in exported reports. It is saved against the company, so it changes for **everyone**, and it is applied live without restarting.")
                .H2("Appearance")
                .Fields("Light theme", "Clean white sidebar with the brand teal accent - easier on the eyes in well-lit offices.", "Dark theme", "The original navy sidebar layout.")
                .Note("The theme is **per user and per machine** - it does not affect colleagues - and is applied immediately.")
                .Related("settings-overview", "navigation-roles", "signin")
                .Topic);

            // No screen type maps here; signin and settings-overview link to it. The bullets state
            // that updating ends the session and that nothing installs without a click.
            list.Add(new HelpTopicBuilder("updates", CatAdmin, "Application updates", "The update banner in the bottom-left corner and what happens when you use it.", "update version new version available banner install upgrade clickonce")
                .P("The installed version is shown at the bottom of the sidebar. When a newer version is published, a **New version available** banner appears just above it.")
                .Steps("Click the banner.", "The new version is downloaded and its installer starts.", "The application closes so the update can be applied - start it again afterwards.")
                .Bullets("Save your work first: pressing the banner ends the session.", "Nothing is installed silently - the banner only appears, it never updates by itself.", "If the update fails, the previous version keeps working; contact support with the version number shown in the sidebar.")
                .Note("The label always shows the version you are actually running.")
                .Related("signin", "settings-overview")
                .Topic);
        }

        #endregion

        #region Reference

        /// <summary>
        /// Appends the reference topics. CatReference is last in CategoryOrder, so these close the
        /// guide.
        /// </summary>
        private static void AddReference(System.Collections.Generic.List<HelpTopic> list)
        {
            // Holds three status tables with three cells per row: hour entries, assignments, and
            // work items in reports. The "Counts towards" column restates the counting table from
            // reports-overview.
            list.Add(new HelpTopicBuilder("statuses", CatReference, "Status reference", "Every status the application shows, what it means, and what it counts towards.", "status reference pending approved rejected in progress employee completed controller approved demand closed")
                .H2("Work afford (hour entry) statuses")
                .Table(new[] { "Status", "Meaning", "Counts towards" }, new[] {
                    new[] { "Pending", "Submitted and waiting for approval", "The Phase, Project and Date reports - but **not** the Person report" },
                    new[] { "Approved", "Approved effort", "Everything" },
                    new[] { "Rejected", "Refused, with a reason the submitter can read", "**Nothing** - except the Date report, which counts every entry" }})
                .Note("An entry rejected by mistake can be put back to **Approved** with **Re-Approve** in the history grid on Pending Approvals; it then counts like any other approved entry.")
                .H2("Assignment statuses")
                .Table(new[] { "Status", "Meaning", "Set by" }, new[] {
                    new[] { "Demand", "A request raised by a user, not yet assigned", "Creating a demand in My Assignments" },
                    new[] { "Pending", "Assigned but not started", "Creating an assignment; saving an Action meeting note" },
                    new[] { "In Progress", "Work has started", "Automatically when the first hours are approved" },
                    new[] { "Employee Completed", "The engineer says it is done", "**Set Completed** in My Assignments" },
                    new[] { "Controller Approved", "The controller has verified it", "**Set Approved** in the Controls tab" },
                    new[] { "Closed", "Finished and archived", "Manually in Assignment Management" }})
                .H2("Work item status in the reports")
                .Table(new[] { "Status", "Phase / Project report", "Gantt" }, new[] {
                    new[] { "Completed", "Marked completed (and hours have been logged, on the Phase report)", "100%, or marked completed" },
                    new[] { "In Progress", "Not marked completed, but hours have been logged", "Any hours logged" },
                    new[] { "Overdue Start", "not used", "Planned start is in the past and nothing is logged" },
                    new[] { "Not Started / dash", "Nothing logged", "Nothing logged and the start date is still ahead" }})
                .Related("concepts", "approvals", "my-assignments", "report-gantt")
                .Topic);

            // Gathers shortcuts and conventions mentioned across other topics, such as F1, Enter,
            // double-click and right-click targets, and Ctrl + mouse wheel on the Gantt chart. It
            // repeats them so they can be found in one place by Search.
            list.Add(new HelpTopicBuilder("shortcuts", CatReference, "Keyboard shortcuts and small conveniences", "The keys and gestures worth knowing.", "keyboard shortcuts keys enter f1 ctrl zoom double click right click")
                .H2("Anywhere in the application")
                .Fields("F1", "Opens this guide on the screen you are looking at.", "Enter", "Submits the form you are in: the sign-in window, the hours box on Work Entry, the *add* boxes on the phase, resource, category, subcategory and checklist screens, and the message box in assignment messaging.")
                .H2("In this guide")
                .Fields("Ctrl+F", "Jump to the search box.", "Enter in the search box", "Open the first result.", "Down arrow in the search box", "Move into the topic tree.", "Alt+Left / Alt+Right", "Back and Forward.", "Esc", "Close the guide (or clear the search box first).")
                .H2("Grids and lists")
                .Fields("Double-click", "Work Entry tree: expand or collapse a phase. My Assignments: open Work Entry on that work item. Project Management: open Update Work. QA checklist: open the item list. QA report history: open the report.", "Right-click", "Work Entry day list: Delete Entry / Copy Detail / Fill Entry. Project Management: Update Work. Phase report: Update. Approvals history: Delete / Re-Approve. Phases and Resources: Update.", "Click a column header", "Sort the list; click again to reverse.", "Drag a column edge", "Resize it - many grids remember your widths for next time.", "Ctrl + mouse wheel", "Zoom the Gantt timeline.")
                .H2("Conventions worth remembering")
                .Bullets("A **coloured or marked save button** (amber with a dot, red, or a star) means unsaved edits. Navigating away usually loses them.", "**Completed / Show Finished checkboxes swap** the project list between open and completed - they never show both.", "Both `8.5` and `8,5` are accepted in every numeric field.", "The **selected project is shared** across screens.")
                .Related("using-help", "work-entry", "faq")
                .Topic);

            // Each question string is followed in the next call by its answer string. Every answer
            // restates a rule documented in a fuller topic, so a change to that rule means
            // updating both.
            list.Add(new HelpTopicBuilder("faq", CatReference, "Frequently asked questions", "The questions support gets most often, with the actual answer.", "faq troubleshooting problem why cannot missing hours numbers dont match help")
                .H3("Why do two reports show different totals for the same project?")
                .P("Because each report counts a different set of entries: the Phase and Project reports count everything except rejected, the Person report counts approved only, and the Date report counts everything. See **Reports - overview**.")
                .H3("Why does the dashboard say I am missing hours on a day I worked?")
                .P("Three possible reasons: the hours were **rejected** (rejected hours never count), the hours are still **pending** and you are reading the Person report (which counts approved only), or the day was a normal working day when it should have been marked as a **holiday or half-day** in Settings > Special Days.")
                .H3("I cannot find my drawing in the Work Entry tree.")
                .P("Either the work item is not **assigned** to you and your company restricts the work list to assigned items, or it belongs to a discipline you do not have, or the project is already **completed** - tick **Show Finished**. Ask a manager to create the assignment in Assignment Management.")
                .H3("Why can I not delete my own entry?")
                .P("Approved entries are protected: *Approved work affords can not be deleted!* Ask your approver to remove it from the history grid on **Pending Approvals**.")
                .H3("Work Entry says I must tick Revision. Why?")
                .P("The work item is marked **Completed**, so any further hours count as rework. Tick **Revision**. If the item is not actually finished, ask for the completed flag to be cleared in Update Work.")
                .H3("Why was my entry split into two rows?")
                .P("Because it crossed the daily limit: the part up to the limit is saved as normal hours and the remainder as **Overwork**. That is the designed behaviour, not a duplicate.")
                .H3("My Excel import did nothing.")
                .P("An import aborts entirely - saving nothing - if any budget cell is empty, or if an Activation ID is duplicated in the file or already used by another work item. The message tells you which. Also check that you selected the right project first: rows always go into the **currently selected** project.")
                .H3("Where did my exported file go?")
                .P("To your **Desktop**. Every Excel and PDF export in Reports is saved there without asking. See **Exports, copying and printing**.")
                .H3("The Excel export failed.")
                .P("Close every open Excel window and try again - the export drives Excel directly, and a dialog open in another workbook blocks it.")
                .H3("A colleague sees screens I do not.")
                .P("The sidebar is built from your role, and some modules are enabled per company. See **Navigation and roles**.")
                .H3("Approvals never reach me.")
                .P("Approvers only see their **direct reports**. The missing link is almost always the reporting hierarchy - check **User Management > Hierarchy**.")
                .H3("I changed a setting and nothing happened.")
                .P("Most settings apply to a screen the next time it is opened - **Duration Units** even says so when you change it. Close the screen and open it again.")
                .H3("The screen shows stale data.")
                .P("Pending Approvals, Assignment Management, Project Equipment and the Gantt report keep the data they loaded. Use their refresh button, or adjust **Settings > Data Refresh**.")
                .Related("reports-overview", "work-entry-limits", "project-excel", "navigation-roles", "settings-special-days")
                .Topic);
        }

        #endregion

        /// <summary>
        /// Fixes the display rank of each category: index 0 for CatStart through index 7 for
        /// CatReference. It is a static readonly field initialised before any static method of the
        /// class runs, so EnsureLoaded and Search can read it even though it is declared after
        /// them. A category missing from this array sorts last in _topics.
        /// </summary>
        private static readonly string[] CategoryOrder = { CatStart, CatDaily, CatProjects, CatReports, CatInventory, CatQuality, CatAdmin, CatReference };
    }
}
