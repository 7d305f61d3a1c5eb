/*
 * Raises Windows toast notifications for one signed-in user from a polling routine.
 * NotificationControl loads the user's responsible and controller assignments, rejected work
 * affords and assignment messages from the repositories. It compares them with a snapshot and two
 * message-ID watermarks kept in Settings.Default. It toasts totals when no snapshot exists and
 * only the differences otherwise, then rewrites the snapshot. Afterwards it runs either the Monday
 * checks or the rejection check when a flag asks for it, or else shows an evening work-entry
 * prompt once. The toast builders and small list helpers are shared by these paths.
 */
using Microsoft.Toolkit.Uwp.Notifications;
using BraraVel.DataAccessLayer;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using BraraVel.View.Forms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Security.Cryptography;
using System.Windows.Forms;


namespace BraraVel.Logic.Handlers
{
    class csNotificationHandler
    {
        /// <summary>
        /// Keeps each newList value that oldList lacks, preserving order and duplicates; e.g. old
        /// [1,2] and new [2,3,3] give [3,3]. Each item does a linear Contains, so the cost grows
        /// with the product of both list sizes.
        /// </summary>
        internal static List<int> FindDifference(List<int> oldList, List<int> newList)
        {
            return newList.Where(value => !oldList.Contains(value)).ToList();
        }


        /// <summary>
        /// Builds a toast whose activation arguments carry the assignment ID, work ID, project
        /// name, work name and owner status under action "openForm". Whatever handles the toast's
        /// activation can read these back to open the matching form. The title and message become
        /// its two text lines.
        /// </summary>
        internal static void showNotificationAndForm(string title, string message,
                                                    int assignmentID, int workID, string projectName, string workName,
                                                    string ownerStatus)
        {
            new ToastContentBuilder()
                .AddArgument("action", "openForm")
                .AddArgument("assignmentID", assignmentID)
                .AddArgument("workID", workID)
                .AddArgument("projectName", projectName)
                .AddArgument("workName", workName)
                .AddArgument("ownerStatus", ownerStatus)
                .AddText(title)
                .AddText(message)
                .Show();
        }

        /// <summary>
        /// Plain two-line toast. Its action and conversation arguments are the same on every call,
        /// so activating one such toast carries nothing that tells it apart from another.
        /// </summary>
        internal static void showNotification(string title, string message)
        {
            new ToastContentBuilder()
              .AddArgument("action", "viewConversation")
              .AddArgument("conversationId", 9813)
              .AddText(title)
              .AddText(message)
              .Show();
        }

        /// <summary>
        /// Strict comparison, so an ID equal to the watermark is not new; e.g. [5,8,10] with
        /// maxValue 8 gives [10], and an empty input gives an empty list.
        /// </summary>
        public static List<int> GetValuesGreaterThanMax(List<int> numbers, int maxValue)
        {
            List<int> recIds= new List<int>();

            foreach (int number in numbers)
            {
                if (number > maxValue)
                {
                    recIds.Add(number);
                }
            }

            return recIds;
        }


        /// <summary>
        /// Runs one notification pass. Settings.Default.userAssign holds the snapshot "responsible
        /// work IDs#rejection IDs#control assignment IDs", with the IDs in each part separated by
        /// '/'. lastMessage and lastControlMsg hold the highest message IDs already reported. Each
        /// branch rewrites the snapshot and saves settings before any reminder logic runs.
        /// </summary>
        internal static async Task NotificationControl(bool doMondayControlFlag, bool doRejectControlFlag,
                                                bool workEntryWarned, bool Visible, Control control)
        {

            //notification
            var lastMessage = Settings.Default.lastMessage;
            // Stays 0 when no messages are found, which can never exceed a non-negative watermark.
            int MaxRecIdResponsible = 0;
            var lastControlMsg = Settings.Default.lastControlMsg;
            int MaxRecIdController = 0;

            // With no snapshot stored, the whole current state is reported as totals and a first
            // snapshot is written. Otherwise the else branch parses the old snapshot and toasts
            // only what is new.
            if (Settings.Default.userAssign == "")
            {

                // responsible assignments
                var allAssignments = repoAssignment.getUserWorkAndControlAssignments(Settings.Default.userId);
                // Item1 holds the assignments where the user is responsible and Item2 those where
                // the user is a controller. Closed controller assignments are dropped on the next
                // line.
                List<csAssignment> responsibleAssignments = allAssignments.Item1;

                // controller assignments
                List<csAssignment> controlAssignments = allAssignments.Item2.Where(r => r.Status != "Closed").ToList();


                #region *** RESPONSIBLE RELATED ***

                // Group assignments by WorkID and Select the First with Status = "In Progress" or "Pending" where WorkID is not null
                var groupedAssignments =
                    responsibleAssignments.Where(r => (r.Status == "In Progress" || r.Status == "Pending") && r.WorkID != null)
                                         .GroupBy(r => r.WorkID)
                                         .Select(g => g.First()) // Selects the first assignment in each group
                                         .ToDictionary(g => g.WorkID, g => (g.ProjectName, g.WorkName));


                // Only the IDs of the user's rejected affords are kept, both for the count toast
                // and for the snapshot's middle part.
                List<int> userWorkRejections = repoWorkAfford.getRejectedAffords(Settings.Default.userId)
                                                             .Select(r => r.ID)
                                                             .ToList();

                #endregion

                #region *** CONTROLLER RELATED ***
                // process for messaging control assignments
                List<int> controlAssignmentsIDs = controlAssignments.Select(r => r.ID).ToList();
                // Narrows the open control assignments to those whose ControllerID is this user.
                // Only these are searched for messages, while the snapshot and count use every
                // open control assignment.
                List<int> controlAssignmentsIDsController = controlAssignments.Where(r => r.ControllerID == Settings.Default.userId).Select(r => r.ID).ToList();

                // Gathers message IDs from every responsible assignment, whatever its status, one
                // repository call per assignment.
                List<int> unseenResponsableReceivedIdMessages = new List<int>();

                string newUserAssignResponsible = "";
                List<int> addedResponsibleAssignments = new List<int>();
                List<int> unseenControlMessages = new List<int>();

                foreach (csAssignment assignment in responsibleAssignments)
                    unseenResponsableReceivedIdMessages.AddRange(repoAssignmentMessage.GetMessagesExceptYou(assignment.ID, Settings.Default.userId));

                foreach (int ID in controlAssignmentsIDsController)
                    unseenControlMessages.AddRange(repoAssignmentMessage.GetMessagesExceptYou(ID, Settings.Default.userId));


                List<int> newReceivedMessages = GetValuesGreaterThanMax(unseenResponsableReceivedIdMessages, lastMessage);
                List<int> newReceivedControlMessages = GetValuesGreaterThanMax(unseenControlMessages, lastControlMsg);



                // grabbing project name, work name and the id number first accordingly one by one
                foreach (KeyValuePair<int?, (string, string)> kvp in groupedAssignments)
                {
                    try
                    {
                        if (kvp.Key != null)
                        {
                            // The snapshot text for this part comes from newUserAssignResponsible,
                            // built on the next line.
                            addedResponsibleAssignments.Append((int)kvp.Key);
                            newUserAssignResponsible = newUserAssignResponsible + kvp.Key;
                        }

                        // A '/' is added after every key except the last; e.g. work IDs 4 and 9
                        // give "4/9".
                        if (kvp.Key != groupedAssignments.Keys.Last())
                        {
                            newUserAssignResponsible = newUserAssignResponsible + "/";
                        }
                    }
                    catch
                    {
                    }
                }


                // USER REJECTIONS
                string newUserAssignRejections = "";

                // Joins the rejection IDs with '/'; e.g. [3,7] gives "3/7" and an empty list gives
                // "".
                for (int i = 0; i < userWorkRejections.Count; i++)
                {
                    newUserAssignRejections = newUserAssignRejections + userWorkRejections[i];
                    if (i < userWorkRejections.Count - 1)
                    {
                        newUserAssignRejections = newUserAssignRejections + "/";
                    }
                }


                // USER ASSIGNMENT CONTROL LIST
                string newUserAssignControlAssignments = "";

                // Same join for every open control assignment, not only those the user controls.
                for (int i = 0; i < controlAssignmentsIDs.Count; i++)
                {
                    newUserAssignControlAssignments = newUserAssignControlAssignments + controlAssignmentsIDs[i];
                    if (i < controlAssignmentsIDs.Count - 1)
                    {
                        newUserAssignControlAssignments = newUserAssignControlAssignments + "/";
                    }
                }


                // The largest fetched ID becomes the candidate watermark; e.g. IDs [38,41,45] give
                // 45.
                MaxRecIdResponsible = unseenResponsableReceivedIdMessages.Any() ? unseenResponsableReceivedIdMessages.Max() : 0;
                MaxRecIdController = unseenControlMessages.Any() ? unseenControlMessages.Max() : 0;

                #endregion

                // User Settinsg save to preferences
                Settings.Default.Save();
                // e.g. work IDs 4 and 9, rejection 12 and no control assignments produce
                // "4/9#12#". The else branch splits this exact layout on '#' and '/'.
                string newUserAssign = newUserAssignResponsible
                    + "#" + newUserAssignRejections + "#" + newUserAssignControlAssignments;

                // finally save the Id's 
                Settings.Default.userAssign = newUserAssign;
                Settings.Default.Save();
                #region *** SHOW NOTIFICATIONS  ***
                // show notification

                if (groupedAssignments.Count > 0)
                { showNotification("Assignments", $"You Have {groupedAssignments.Count()} New Assignment"); }

                // These totals cover everything currently open, because there is no earlier
                // snapshot to compare against.
                if (userWorkRejections.Count > 0)
                {showNotification("Rejections", $"You Have {userWorkRejections.Count()} Reject Work"); }

                if (controlAssignments.Count > 0)
                {showNotification("Controls", $"You Are The Controller of {controlAssignmentsIDs.Count()} Work"); }

                // The watermark is only raised, never lowered; e.g. lastMessage 40 and max 45 give
                // one toast and store 45.
                if (MaxRecIdResponsible > lastMessage)
                {
                    showNotification("Message!", "You Have New Message");
                    Settings.Default.lastMessage = MaxRecIdResponsible;
                }


                if (MaxRecIdController > lastControlMsg)
                {
                    // show note
                    showNotification("Message!", "You Have New Control Message");
                    Settings.Default.lastControlMsg = MaxRecIdController;
                }

                // Persists the watermarks changed just above.
                Settings.Default.Save();

                #endregion
            }
            else // basic alert processes
            {
                // Read but not used further in this branch.
                string oldUserAssign = Settings.Default.assignmentMessagingCache;

                string assignmentIds = Settings.Default.userAssign;
                // e.g. "4/9##7" splits into "4/9", "" and "7". A snapshot without '#' leaves only
                // the first list filled.
                string[] parts = assignmentIds.Split('#');

                List<string> oldResponsibleAssignment = new List<string>();
                List<string> oldControlAssignment = new List<string>();
                List<string> oldRejections = new List<string>();

                if (parts.Length > 0)
                    oldResponsibleAssignment = new List<string>(parts[0].Split('/')); // Convert first part to List

                if (parts.Length > 1)
                    oldRejections = new List<string>(parts[1].Split('/')); // Convert second part to List

                if (parts.Length > 2)
                    oldControlAssignment = new List<string>(parts[2].Split('/')); // Convert third part to List


                // The parsed old ID lists are the baselines for FindDifference below.
                List<int> oldResponsibleAssignmentInt = new List<int>();
                List<int> oldControlAssignmentInt = new List<int>();
                List<int> oldRejectionsInt = new List<int>();

                // An empty part splits to a single "" that int.Parse rejects. The resulting
                // FormatException turns that whole list into an empty one. The same happens if any
                // single token is malformed.
                try
                {
                    oldResponsibleAssignmentInt = oldResponsibleAssignment.Select(int.Parse).ToList();
                }
                catch (FormatException)
                {
                    oldResponsibleAssignmentInt = new List<int>();
                }

                try
                {
                    oldControlAssignmentInt = oldControlAssignment.Select(int.Parse).ToList();
                }
                catch (FormatException)
                {
                    oldControlAssignmentInt = new List<int>();
                }

                try
                {
                    oldRejectionsInt = oldRejections.Select(int.Parse).ToList();
                }
                catch (FormatException)
                {
                    oldRejectionsInt = new List<int>();
                }


                // responsible assignments
                var allAssignments = repoAssignment.getUserWorkAndControlAssignments(Settings.Default.userId);
                // From here the current state is loaded exactly as in the first branch, so both
                // branches write snapshots in the same format.
                List<csAssignment> responsibleAssignments = allAssignments.Item1;

                // controller assignments
                List<csAssignment> controlAssignments = allAssignments.Item2.Where(r => r.Status != "Closed").ToList();

                #region *** RESPONSIBLE RELATED ***

                // Group assignments by WorkID and Select the First with Status = "In Progress" or "Pending" where WorkID is not null
                var groupedAssignments =
                    responsibleAssignments.Where(r => (r.Status == "In Progress" || r.Status == "Pending") && r.WorkID != null)
                                         .GroupBy(r => r.WorkID)
                                         .Select(g => g.First()) // Selects the first assignment in each group
                                         .ToDictionary(g => g.WorkID, g => (g.ProjectName, g.WorkName));



                List<int> userWorkRejections = repoWorkAfford.getRejectedAffords(Settings.Default.userId)
                                                             .Select(r => r.ID)
                                                             .ToList();

                #endregion

                #region *** CONTROLLER RELATED ***
                // process for messaging control assignments
                List<int> controlAssignmentsIDs = controlAssignments.Select(r => r.ID).ToList();
                // Only assignments this user controls are searched for control messages.
                List<int> controlAssignmentsIDsController = controlAssignments.Where(r => r.ControllerID == Settings.Default.userId).Select(r => r.ID).ToList();

                List<int> unseenResponsableReceivedIdMessages = new List<int>();
                string newUserAssignResponsible = "";
                List<int> addedResponsibleAssignments = new List<int>();
                List<int> unseenControlMessages = new List<int>();

                string newUserAssignControlAssignments = "";

                foreach (csAssignment assignment in responsibleAssignments)
                    unseenResponsableReceivedIdMessages.AddRange(repoAssignmentMessage.GetMessagesExceptYou(assignment.ID, Settings.Default.userId));

                foreach (int ID in controlAssignmentsIDsController)
                    unseenControlMessages.AddRange(repoAssignmentMessage.GetMessagesExceptYou(ID, Settings.Default.userId));


                // Only IDs above the stored watermarks are passed on for detail lookup; e.g.
                // watermark 40 with [38,41] keeps [41].
                List<int> newReceivedResponsibleMessages = GetValuesGreaterThanMax(unseenResponsableReceivedIdMessages, lastMessage);
                List<int> newReceivedControlMessages = GetValuesGreaterThanMax(unseenControlMessages, lastControlMsg);

                // Each tuple holds the message ID, assignment ID, nullable work ID, project name,
                // work name and a control verb, as deconstructed in the loops below.
                List<(int, int, int?, string, string, string)> assignmentsResponsiblePermissionMessageDetailsTrue = repoAssignmentMessage.GetAssignmentsFromRecIds(newReceivedResponsibleMessages);
                List<(int, int, int?, string, string, string)> assignmentsControlPermissionMessageDetailsTrue = repoAssignmentMessage.GetAssignmentsFromRecIds(newReceivedControlMessages);

                // grabbing project name, work name and the id number first accordingly one by one
                foreach (KeyValuePair<int?, (string, string)> kvp in groupedAssignments)
                {
                    try
                    {
                        if (kvp.Key != null)
                        {
                            // This list, not the snapshot string, is what FindDifference compares
                            // with the old responsible IDs.
                            addedResponsibleAssignments.Add((int)kvp.Key);
                            newUserAssignResponsible = newUserAssignResponsible + kvp.Key.ToString();
                        }
                        // Separators go between keys only, matching the format parsed at the top
                        // of this branch.
                        if (kvp.Key != groupedAssignments.Keys.Last())
                        {
                            newUserAssignResponsible = newUserAssignResponsible + "/";
                        }
                    }
                    catch
                    {
                    }
                }

                // USER REJECTIONS
                string newUserAssignRejections = "";

                for (int i = 0; i < userWorkRejections.Count; i++)
                {
                    newUserAssignRejections = newUserAssignRejections + userWorkRejections[i];
                    if (i < userWorkRejections.Count - 1)
                    {
                        newUserAssignRejections = newUserAssignRejections + "/";
                    }
                }


                // USER ASSIGNMENT CONTROL LIST
                

                for (int i = 0; i < controlAssignmentsIDs.Count; i++)
                {
                    newUserAssignControlAssignments = newUserAssignControlAssignments + controlAssignmentsIDs[i];
                    if (i < controlAssignmentsIDs.Count - 1)
                    {
                        newUserAssignControlAssignments = newUserAssignControlAssignments + "/";
                    }
                }


                // Computed over all fetched messages, so it is at least as large as any ID whose
                // details were looked up.
                MaxRecIdResponsible = unseenResponsableReceivedIdMessages.Any() ? unseenResponsableReceivedIdMessages.Max() : 0;
                MaxRecIdController = unseenControlMessages.Any() ? unseenControlMessages.Max() : 0;



                #endregion

                // User Settinsg save to preferences

                Settings.Default.userAssign = newUserAssignResponsible
                    + "#" + newUserAssignRejections + "#" + newUserAssignControlAssignments;

                // The new snapshot is saved before the toasts, so the next pass compares against
                // this state even if showing a toast fails.
                Settings.Default.Save();

                #region *** SHOW NOTIFICATIONS  ***

                // check new assignment to user, attention user new jobs
                List<int> newResponsibleAssignments = FindDifference(oldResponsibleAssignmentInt, addedResponsibleAssignments);
                List<int> newRejectAssignments = FindDifference(oldRejectionsInt, userWorkRejections);
                List<int> newControlAssignments = FindDifference(oldControlAssignmentInt, controlAssignmentsIDs);

                // One summary toast per category with a non-empty difference.
                if (newResponsibleAssignments.Count > 0)
                { showNotification("Assignments", $"You have {newResponsibleAssignments.Count()} new Assignment"); }

                if (newRejectAssignments.Count > 0)
                { showNotification("Rejections", $"You have {newRejectAssignments.Count()} Reject Work"); }

                if (newControlAssignments.Count > 0)
                { showNotification("Controls", $"You are the controller of {newControlAssignments.Count()} Work"); }



                // Besides the summary, each new work ID that still has an entry in
                // groupedAssignments gets its own toast naming the project and work.
                if (newResponsibleAssignments.Count() > 0)
                {
                    foreach (int item in newResponsibleAssignments)
                    {
                        // The int key is widened to int? to match the dictionary's key type.
                        if (groupedAssignments.TryGetValue(item, out var value))
                        {
                            var projectName = value.Item1;
                            var workName = value.Item2;
                            showNotification("Assignments", $"You have a new assignment:\nProject Name: {projectName}\nWork Name: {workName}");
                        }
                    }
                }

                // Message toasts carry form-opening arguments so that activating one can open the
                // related form.
                if (assignmentsResponsiblePermissionMessageDetailsTrue.Count > 0)
                {
                    // if filtered any message, null check must have, if workid is null we can not open the form from
                    // the notification response code
                    // open form and popup openfrom process
                    foreach ((int recID, int assignmentID, int? workID, string projectName, string workName, string controlVerb) item in assignmentsResponsiblePermissionMessageDetailsTrue)
                    {

                        // A null work ID is sent as -1, since the toast argument must be an int.
                        int id = item.workID.HasValue? item.workID.Value : -1;
                        // No toast for a project and work pair already listed as open for a
                        // responsible user.
                        if (!csAppConfig.openedResponsibleProjects.Contains((item.projectName, item.workName)))
                            showNotificationAndForm("Message!", $"You have a new Message:\nProject Name: {item.projectName}\nWork Name: {item.workName}",
                                                    item.assignmentID, id, item.projectName, item.workName, "Responsible");

                    }
                    // The watermark advances only when details came back, and then to the maximum
                    // over all fetched messages.
                    Settings.Default.lastMessage = MaxRecIdResponsible;
                }

                if (assignmentsControlPermissionMessageDetailsTrue.Count > 0)
                {
                    foreach ((int recID, int assignmentID, int? workID, string projectName, string workName, string controlVerb) item in assignmentsControlPermissionMessageDetailsTrue)
                    {

                        int id = item.workID.HasValue ? item.workID.Value : -1;

                        // Same suppression for pairs already open in the controller view, with
                        // owner status "Controller".
                        if (!csAppConfig.openedControlProjects.Contains((item.projectName, item.workName)))
                            showNotificationAndForm("Message!", $"You have a new Message:\nProject Name: {item.projectName}\nWork Name: {item.workName}",
                                                    item.assignmentID, id, item.projectName, item.workName, "Controller");
                    }
                    Settings.Default.lastControlMsg = MaxRecIdController;
                }

                // Persists the snapshot-independent watermark updates.
                Settings.Default.Save();

                #endregion
            }

            // The Monday flag wins over the rejection flag, and either one returns early, so the
            // evening prompt is skipped on that pass.
            if (doMondayControlFlag)
            {
                // The run time is stored before the checks run, so it is recorded even if a check
                // throws.
                Settings.Default.PreviousWarnMondayDate = DateTime.Now;
                Settings.Default.Save();
                doMondayControls(Settings.Default.userId);
                return;
            }
            else if (doRejectControlFlag)
            {
                Settings.Default.PreviousRejectWarnDate = DateTime.Now;
                Settings.Default.Save();
                doRejectControl(Settings.Default.userId);
                return;
            }


            DateTime now = DateTime.Now;
            // Today's date at 18:10:00 local time.
            DateTime reminderTime = new DateTime(now.Year, now.Month, now.Day, 18, 10, 0); // 18:10:00

            // The prompt appears only after 18:10, only when the caller has not already warned,
            // and only while the shared workEntryFlag is unset. Setting the flag before the dialog
            // keeps later passes from prompting again, whichever answer is given.
            if ((!workEntryWarned) && (DateTime.Now > reminderTime) && (!csAppConfig.workEntryFlag))
            {
                // WorkEntry form on top of the cs.Program.mdi (app) now
                csAppConfig.workEntryFlag = true;
                // A disposable top-most owner keeps the box above other windows. using var
                // disposes it when the method returns.
                using var topMostForm = new Form { TopMost = true };
                if (AppMessageBox.Show(topMostForm, "Gunluk iş bilgisi girmek ister misin?",
                                                "Reminder", MessageBoxButtons.YesNo,
                                                MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    control.Show();
                }
            }
        }

        /// <summary>
        /// Counts every rejected afford the user currently has, not only those since the last
        /// check, and toasts when there is at least one.
        /// </summary>
        private static void doRejectControl(int userID)
        {
            List < csWorkAfford > rejected_affords = repoWorkAfford.getRejectedAffords(userID);

            if (rejected_affords.Count > 0)
            {
                showNotification("Rejected Work Affords", $"You have {rejected_affords.Count} rejected work affords!");
            }

        }

        /// <summary>
        /// Builds a single toast from two checks that append to warningMsg by reference. Pending
        /// approvals for direct child users come first, then the user's own hours last week. No
        /// toast is shown when neither check appended text.
        /// </summary>
        private static void doMondayControls(int userID)
        {
            List<csRelation> child_relations = repoHierarchy.getOneLevelChildUsers(userID);

            string warningMsg = "";

            if (child_relations.Count > 0)
            {
                ControlWaitingAffords(child_relations, ref warningMsg);
            }

            ControlLastWeekEntryTotal(userID, ref warningMsg);

            if (string.IsNullOrWhiteSpace(warningMsg))
            {
                return;
            }

            showNotification("Last Week Controls", warningMsg);
        }

        private static void ControlLastWeekEntryTotal(int userId, ref string warningMsg)
        {
            DateTime now = DateTime.Now;

            // The window runs from midnight seven days back to midnight two days back; e.g. run on
            // Monday the 15th it spans the 8th 00:00 to the 13th 00:00. Run on any other weekday,
            // it shifts with the current date.
            DateTime firstDayOfLastWeek = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) - TimeSpan.FromDays(7);
            DateTime lastDayOfLastWeek = new DateTime(now.Year, now.Month, now.Day, 0, 0, 0) - TimeSpan.FromDays(2);

            // Sums Hours over the afford rows returned for that window, giving 0 when there are
            // none.
            double lastWeekWork = repoWorkAfford.getUserAffords(userId,firstDayOfLastWeek,lastDayOfLastWeek).Select(r=>r.Hours).Sum();

            // Any total under 45 hours, including 0, adds the completion warning.
            if (lastWeekWork < 45)
            {
                warningMsg += $"You have entered {lastWeekWork} hours of work afford last week, please complete it to {45} hours!";
            }

        }

        private static void ControlWaitingAffords(List<csRelation> childRelations, ref string warningMsg)
        {
            // The pending affords are fetched for all given child relations in one repository
            // call.
            List< csWorkAfford > pending_affords = repoWorkAfford.getPendingAffords(childRelations);

            if (pending_affords.Count == 0)
            {
                return;
            }

            // Ends with a blank line so the hours warning, appended afterwards, starts as a
            // separate paragraph.
            warningMsg += $"You have {pending_affords.Count} " +
                          $"pending work affords to approve!\n\n";
        }

        /// <summary>
        /// Nested parameterless void delegate type.
        /// </summary>
        public delegate void Show();
    }
}
