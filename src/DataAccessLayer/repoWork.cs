/*
 * Reads and writes Work rows through the Entity Framework context scheduleClientEntities. It turns
 * them into csWork objects or grid DTOs, and it turns csWork objects back into rows. Each
 * non-private method opens its own context, queries or changes entities and saves before the
 * context is disposed, so no entity state survives between calls. Single saves and imports match
 * incoming works against stored rows by a normalized key of folder name plus drawing number or
 * name, and ask the user once through a conflict dialog how to treat matches. Imports also check
 * ActivationIDs for repeats and for clashes with other rows before saving. Deletion removes the
 * rows that refer to the works in the same save as the works themselves.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity.Validation;
using System.Linq;
using System.Windows.Forms;
using BraraVel.Logic.Dto;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using BraraVel.View.Forms;

namespace BraraVel.DataAccessLayer
{
    /// <summary>
    /// Holds only static members and keeps no instance state, so every call works on a fresh
    /// context.
    /// </summary>
    class repoWork
    {
        /// <summary>
        /// Outcome of AddOrUpdateSingleRecord. Added means a new row was inserted, and Updated
        /// means a matched row was overwritten. Skipped means the user chose to keep the existing
        /// row. Cancelled means the conflict dialog was cancelled and nothing was saved.
        /// </summary>
        internal enum SaveWorkResult
        {
            Added,
            Updated,
            Skipped,
            Cancelled
        }

        /// <summary>
        /// Makes key parts compare without regard to case or surrounding spaces, and turns null
        /// into an empty string. Example: "  A-101 " and "a-101" both give "a-101".
        /// </summary>
        private static string NormalizeWorkKeyPart(string value)
        {
            return (value ?? string.Empty).Trim().ToLowerInvariant();
        }

        /// <summary>
        /// Builds the match key from the folder name plus the drawing number, or the work name when
        /// the drawing number is null, empty or whitespace. Example: folder "Design", drawing " "
        /// and name "Pump" give ("design", "pump"). Two works in the same folder with the same
        /// drawing number share a key even if their names differ.
        /// </summary>
        private static (string FolderName, string DrawingNoOrName) BuildWorkKey(string folderName, string drawingNo, string name)
        {
            var workKeyPart = string.IsNullOrWhiteSpace(drawingNo) ? name : drawingNo;
            return (NormalizeWorkKeyPart(folderName), NormalizeWorkKeyPart(workKeyPart));
        }

        /// <summary>
        /// Gives each Work of the project whose ActivationID is null or empty a number. Numbering
        /// continues after the highest numeric ActivationID found in the whole Work table, not only
        /// in this project. Example: if the stored values are "7", "12" and "X1", the non-numeric
        /// one is ignored and the missing rows get "13", "14" and so on. With no numeric value
        /// anywhere, numbering starts at "1".
        /// </summary>
        internal static void EnsureActivationIdsForProject(int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                // Rows are ordered by ID, so the numbers handed out follow ID order.
                var missingActivationIdWorks = db.Work
                    .Where(w => w.ProjectID == projectId && (w.ActivationID == null || w.ActivationID == ""))
                    .OrderBy(w => w.ID)
                    .ToList();

                // Returns before the scan of every stored ActivationID when nothing needs a
                // number.
                if (missingActivationIdWorks.Count == 0)
                {
                    return;
                }

                var nextActivationId = 1;

                // The values are pulled into memory before parsing because int.TryParse cannot be
                // translated to SQL. Despite its name, the list holds every numeric ID, not only
                // the largest.
                var maxActivationId = db.Work
                    .Where(w => w.ActivationID != null && w.ActivationID != "")
                    .Select(w => w.ActivationID)
                    .ToList()
                    .Select(id =>
                    {
                        int parsedId;
                        return int.TryParse(id, out parsedId) ? (int?)parsedId : null;
                    })
                    .Where(x => x.HasValue)
                    .Select(x => x.Value)
                    .ToList();

                // Max is taken only on a non-empty list, since Max on an empty sequence throws.
                if (maxActivationId.Any())
                {
                    nextActivationId = maxActivationId.Max() + 1;
                }

                // Numbers are assigned to the tracked entities in memory and written by the single
                // SaveChanges below.
                foreach (var work in missingActivationIdWorks)
                {
                    work.ActivationID = nextActivationId.ToString();
                    nextActivationId++;
                }

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Overload that reads the key fields from a csWork, so incoming works and stored rows are
        /// keyed by the same rules.
        /// </summary>
        private static (string FolderName, string DrawingNoOrName) BuildWorkKey(csWork work)
        {
            return BuildWorkKey(work.FolderName, work.DrawingNo, work.Name);
        }

        /// <summary>
        /// An ActivationId counts as real only when it has non-space characters and is not "0"
        /// after trimming. The import checks treat "0" and blanks as having no ID.
        /// </summary>
        private static bool HasRealActivationId(string activationId)
        {
            return !string.IsNullOrWhiteSpace(activationId) && activationId.Trim() != "0";
        }

        /// <summary>
        /// Loads every work of the project with its folder name and groups the works by the
        /// normalized key. When a key matches more than one row, a warning lists each such key with
        /// its row count, and only the first row of each group is kept, so later updates touch just
        /// that row. The Work entities come from the given context, which lets callers change them
        /// and save them with that same context.
        /// </summary>
        private static Dictionary<(string FolderName, string DrawingNoOrName), Work> GetExistingWorksDictionary(
            scheduleClientEntities db,
            int projectID)
        {
            var existingWorks = db.Work
                .Where(w => w.ProjectID == projectID)
                .Select(w => new
                {
                    Work = w,
                    DisciplineName = w.Discipline.Name,
                    FolderName = w.Folder.Name
                })
                .ToList();

            // Keys are built in memory after ToList, because the normalizing helpers cannot run in
            // SQL.
            var groupedWorks = existingWorks
                .GroupBy(x => BuildWorkKey(x.FolderName, x.Work.DrawingNo, x.Work.Name))
                .ToList();

            var duplicateWorks = groupedWorks
                .Where(g => g.Count() > 1)
                .ToList();

            // The warning is informational only: the method still returns, and the caller goes on
            // with the first row per key.
            if (duplicateWorks.Any())
            {
                var message = "Duplicate Work records were found in the database.\n\n";

                foreach (var group in duplicateWorks)
                {
                    message += $" {group.Key.FolderName} | {group.Key.DrawingNoOrName} -> {group.Count()} records\n";
                }

                AppMessageBox.Show(
                    message,
                    "DUPLICATE RECORDS (SKIPPED)",
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Warning
                );
            }

            return groupedWorks.ToDictionary(g => g.Key, g => g.First().Work);
        }

        /// <summary>
        /// With a count of zero or less it returns true and leaves decision null, which callers
        /// treat as no conflict. It returns false when either the dialog's Result or its
        /// DialogResult is Cancel, and callers turn that into an abort with nothing saved.
        /// Otherwise decision holds the dialog's choice, and any choice other than SkipExisting
        /// makes callers overwrite the matched rows.
        /// </summary>
        private static bool TryGetConflictDecision(int conflictCount, out ConflictResult? decision)
        {
            decision = null;

            if (conflictCount <= 0)
            {
                return true;
            }

            using (FormConflictDialog dlg = new FormConflictDialog(conflictCount))
            {
                var dialogResult = dlg.ShowDialog();

                if (dlg.Result == ConflictResult.Cancel || dialogResult == DialogResult.Cancel)
                {
                    return false;
                }

                decision = dlg.Result;
                return true;
            }
        }

        /// <summary>
        /// Stores the new estimate and reports whether it differs from the old one by more than
        /// 0.0001 days. Example: going from 2.99999 to 3.0 is not reported as a change. The call
        /// sites in this class ignore the returned flag.
        /// </summary>
        internal static bool ApplyEstimatedDurationChange(Work dbWork, double newEstimatedDays)
        {
            var estimatedDurationChanged = Math.Abs(dbWork.EstimatedDuration - newEstimatedDays) > 0.0001;
            dbWork.EstimatedDuration = newEstimatedDays;
            return estimatedDurationChanged;
        }

        /// <summary>
        /// Saves one work. It looks the work up by its normalized key among the project's works and
        /// asks through the conflict dialog only if the key already exists. It then updates the
        /// matched row or inserts a new one, each with its own SaveChanges. The type argument is
        /// written to the Type column in both paths.
        /// </summary>
        internal static SaveWorkResult AddOrUpdateSingleRecord(csWork work, string type)
        {
            using (var db = new scheduleClientEntities())
            {
                var existingWorks = GetExistingWorksDictionary(db, work.ProjectID);

                var key = BuildWorkKey(work);
                ConflictResult? decision;
                // Passes 1 only when the key already exists, so the dialog appears only for a real
                // match.
                if (!TryGetConflictDecision(existingWorks.ContainsKey(key) ? 1 : 0, out decision))
                {
                    return SaveWorkResult.Cancelled;
                }

                if (existingWorks.TryGetValue(key, out var existingWork))
                {
                    // Any decision other than SkipExisting overwrites the existing row field by
                    // field.
                    if (decision == ConflictResult.SkipExisting)
                    {
                        return SaveWorkResult.Skipped;
                    }

                    // Null text fields are stored as empty strings, and a blank Title falls back
                    // to the work name, the same as in the insert path below.
                    existingWork.Name = work.Name;
                    existingWork.JDOC = work.JDOC ?? string.Empty;
                    existingWork.WBS = work.WBS ?? string.Empty;
                    existingWork.Sheet = work.Sheet ?? string.Empty;
                    existingWork.FolderID = work.FolderID;
                    existingWork.DisciplineID = work.DisciplineID;
                    existingWork.Title = string.IsNullOrWhiteSpace(work.Title) ? work.Name : work.Title;
                    existingWork.Subtitle = string.IsNullOrWhiteSpace(work.Subtitle) ? string.Empty : work.Subtitle;
                    ApplyEstimatedDurationChange(existingWork, work.EstimatedDays);
                    existingWork.Type = type;
                    existingWork.DrawingNo = work.DrawingNo;
                    existingWork.StartDate = work.StartDate;
                    existingWork.EndDate = work.EndDate;
                    existingWork.ResourceID = work.ResourceId;
                    existingWork.IsStarted = work.IsStarted;

                    // A blank incoming ActivationId keeps the stored value instead of clearing it.
                    if (!string.IsNullOrWhiteSpace(work.ActivationId))
                    {
                        existingWork.ActivationID = work.ActivationId.Trim();
                    }

                    db.SaveChanges();
                    return SaveWorkResult.Updated;
                }

                // New rows start as not completed and record the current user from Settings as the
                // adder. A blank ActivationId is stored as null and any other value is trimmed.
                var newWork = new Work
                {
                    ProjectID = work.ProjectID,
                    Name = work.Name,
                    JDOC = work.JDOC ?? string.Empty,
                    WBS = work.WBS ?? string.Empty,
                    Sheet = work.Sheet ?? string.Empty,
                    FolderID = work.FolderID,
                    DisciplineID = work.DisciplineID,
                    Title = string.IsNullOrWhiteSpace(work.Title) ? work.Name : work.Title,
                    Subtitle = string.IsNullOrWhiteSpace(work.Subtitle) ? string.Empty : work.Subtitle,

                    EstimatedDuration = work.EstimatedDays,
                    Completed = false,
                    AddedByID = Settings.Default.userId,
                    Type = type,

                    // only at Drawing
                    DrawingNo = work.DrawingNo,

                    // Gantt Schedule records and Resource Usage report satffs
                    StartDate = work.StartDate,
                    EndDate = work.EndDate,
                    ResourceID = work.ResourceId,
                    IsStarted = work.IsStarted,
                    ActivationID = string.IsNullOrWhiteSpace(work.ActivationId) ? null : work.ActivationId.Trim()
                };

                db.Work.Add(newWork);
                db.SaveChanges();
                return SaveWorkResult.Added;
            }
        }

        /// <summary>
        /// Rows for the work grid. Actual is the Hours logged on or before filterDate turned into
        /// days. Example: 24 hours at 8 hours per day gives 3. The nullable cast makes an empty
        /// set sum to null, which becomes 0.
        /// </summary>
        public static List<WorkGridDto> GetWorkGridData(int projectId, DateTime filterDate)
        {
            using (var db = new scheduleClientEntities())
            {
                // The whole projection, including the per-work sum of Hours, is built as one query
                // that runs before the context is disposed. Phase carries the folder name.
                return db.Work
                    .Where(w => w.ProjectID == projectId)
                    .Select(w => new WorkGridDto
                    {
                        WorkId = w.ID,
                        Name = w.Name,
                        Phase = w.Folder.Name,
                        Discipline = w.Discipline.Name,
                        DrawingNo = w.DrawingNo,
                        Estimated = w.EstimatedDuration,

                        Actual = db.WorkAfford
                            .Where(a => a.WorkID == w.ID && a.Date <= filterDate)
                            .Sum(a => (double?)a.Hours) / csAppConfig.WorkHoursPerDay
                            ?? 0.0,

                        Completed = w.Completed,

                        // Gantt Schedule
                        StartDate = w.StartDate,
                        EndDate = w.EndDate,

                        // Resource usage report
                        EstFromActual = w.EstimatedDurationFromActual
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Sets IsStarted on every listed work that exists. IDs that are not found are ignored, and
        /// an empty list changes no row.
        /// </summary>
        internal static void updateStartedStatus(List<int> workIDs, bool isStarted)
        {
            using (var db = new scheduleClientEntities())
            {
                var workList = db.Work.Where(w => workIDs.Contains(w.ID)).ToList();

                foreach (var work in workList)
                {
                    work.IsStarted = isStarted;
                }

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns plain Work entities ordered by name, without eager loading of navigation
        /// properties.
        /// </summary>
        internal static List<Work> getWorkRecordsOfProject(int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Work.Where(r => r.ProjectID == projectID).OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Return the list of Work objects with the link to the Assignment objects, Project objects, Folder objects, Discipline objects and Resource objects
        /// </summary>
        /// <param name="projectId"></param>
        /// <returns></returns>
        public static List<Work> GetWorksByProject(int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                // Include with string paths loads the named navigation properties eagerly, so they
                // already hold data when the list is returned.
                return db.Work
                    .Include("Assignment")
                    .Include("Project")
                    .Include("Folder")
                    .Include("Discipline")
                    .Include("Resource")
                    .Where(w => w.ProjectID == projectId)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns the works of the project that no Assignment of the project points to. The
        /// assigned IDs are fetched first as nullable ints, because Assignment.WorkID may be null,
        /// and are then sent as a list into the second query.
        /// </summary>
        internal static List<Work> getUnAssignedWorkRecordsOfProject(int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<int?> assignedWorkIDs = db.Assignment
                    .Where(a => a.Project.ID == projectID)
                    .Select(a => a.WorkID)
                    .ToList();

                return db.Work
                    .Where(w => w.ProjectID == projectID && !assignedWorkIDs.Contains(w.ID)) // EF will translate this
                    .OrderBy(w => w.Name)
                    .ToList();
            }
        }

        /// <summary>
        /// Counterpart of getUnAssignedWorkRecordsOfProject. It uses the same two-step lookup but
        /// keeps only works that at least one Assignment of the project points to.
        /// </summary>
        internal static List<Work> getAssignedWorkRecordsOfProject(int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<int?> assignedWorkIDs = db.Assignment
                    .Where(a => a.Project.ID == projectID)
                    .Select(a => a.WorkID)
                    .ToList();

                return db.Work
                    .Where(w => w.ProjectID == projectID && assignedWorkIDs.Contains(w.ID)) // EF translates this into WHERE IN (...)
                    .OrderBy(w => w.Name)
                    .ToList();
            }
        }

        /// <summary>
        /// Builds csWork objects for every work of the project, each with its total logged hours.
        /// The hours come from one grouped WorkAfford query and are joined in memory through a
        /// dictionary, so a work with no afford rows gets 0. EstimatedHours converts the stored day
        /// estimate with companyDayWorkHour. Example: 2.5 days at 8 hours per day gives 20.
        /// </summary>
        internal static List<csWork> getWorkObjectsOfProject(int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Work> workList = new List<Work>();

                workList = db.Work
                    .Include("Project")
                    .Include("Folder")
                    .Include("Discipline")
                    .Where(r => r.ProjectID == projectID)
                    .OrderBy(r => r.Name)
                    .ToList();

                // WorkAfford is filtered by its own ProjectID column, and the hours are summed per
                // WorkID.
                var afford = db.WorkAfford
                    .Where(r => r.ProjectID == projectID)
                    .GroupBy(r => r.WorkID)
                    .Select(g => new { WorkID = g.Key, Hours = g.Sum(a => a.Hours) })
                    .ToList();

                Dictionary<int, double> hoursByWork = afford.ToDictionary(g => g.WorkID, g => g.Hours);

                return workList.Select(r => new csWork()
                {
                    ID = r.ID,
                    ProjectName = r.Project.Name,
                    FolderName = r.Folder.Name,
                    DrawingNo = r.DrawingNo,
                    Name = r.Name,
                    Type = r.Type,
                    JDOC = r.JDOC,
                    WBS = r.WBS,
                    Sheet = r.Sheet,
                    Title = r.Title,
                    Subtitle = r.Subtitle,
                    EstimatedHours = r.EstimatedDuration * csAppConfig.companyDayWorkHour,
                    CurrentTotalHours = (hoursByWork.ContainsKey(r.ID)) ? hoursByWork[r.ID] : 0,
                    IsCompleted = r.Completed,
                    StartDate = r.StartDate,
                    EndDate = r.EndDate,
                    EstimatedDays = r.EstimatedDuration,

                    DisciplineName = (r.Discipline != null) ? r.Discipline.Name.ToString() : "",

                    ResourceId = r.ResourceID,
                    IsStarted = r.IsStarted,
                    ActivationId = r.ActivationID
                })
                .ToList();
            }
        }

        /// <summary>
        /// Reads both names in a single query. It returns two empty strings when the ID is not
        /// found, so callers need no null check.
        /// </summary>
        internal static (string ProjectName, string WorkName) GetProjectAndWorkNameById(int workId)
        {
            using (var db = new scheduleClientEntities())
            {
                var result = db.Work
                   .Where(r => r.ID == workId)
                   .Select(r => new
                   {
                       ProjectName = r.Project.Name,
                       WorkName = r.Name
                   })
                   .FirstOrDefault();

                if (result != null)
                {
                    return (result.ProjectName, result.WorkName);
                }
                else
                {
                    return ("", "");
                }
            }
        }

        /// <summary>
        /// This method returns a list of csWork objects containing works from the database 
        /// that belong to a specific project and are assigned to the specified user or controlled by him, 
        /// with additional details like discipline names and logged work hours.
        /// </summary>
        /// <param name="projectID"></param>
        /// <param name="disciplineNames">a list of Discipline Names if the users doesn't care about which Discipline 
        /// to return the works, it will be a "All" record of the Discipline Table so the result will include all works of 
        /// all disciplines, otherwise useres can chose a specific discipline or more where the result will include
        /// the selected ones ONLY </param>
        /// <param name="disciplineIDs">a list of Discipline IDs if the users doesn't care about which Discipline 
        /// to return the works, it will be any Discipline ID along with "All" Discipline ID of the Discipline Table so the result will include all works of 
        /// all disciplines, otherwise useres can chose a specific discipline or more where the result will include
        /// the selected ones ONLY </param>
        /// <param name="userID"></param>
        /// <param name="nameFilter">part of the Name of work</param>
        /// <returns></returns>
        internal static List<csWork> getWorkObjectsOfProject(int projectID, List<string> disciplineNames, List<int> disciplineIDs, int userID, string nameFilter = "")
        {
            using (var db = new scheduleClientEntities())
            {
                List<Work> workList = new List<Work>();

                // counter only records whether some entry equals "All" exactly, and the loop stops
                // at the first match. When "All" is present, disciplineIDs is ignored and every
                // discipline is included.
                int counter = 0;
                foreach (var disciplineName in disciplineNames)
                {
                    if (disciplineName == "All")
                    {
                        counter++;
                        break;
                    }
                }
                // all disciplines records for this project
                if (counter != 0)
                {
                    // No name filter
                    if (string.IsNullOrWhiteSpace(nameFilter))
                    {
                        workList = db.Work.Include("Project")
                            .Include("Folder")
                            .Include("Discipline")
                            .Where(r => r.ProjectID == projectID)
                            .OrderBy(r => r.Name)
                            .ToList();
                    }
                    else // user applied a name filter
                    {
                        // Contains on Name becomes a substring match inside the query.
                        workList = db.Work.Include("Project")
                            .Include("Folder")
                            .Include("Discipline")
                            .Where(r => r.ProjectID == projectID && r.Name.Contains(nameFilter))
                            .OrderBy(r => r.Name)
                            .ToList();
                    }
                }
                else//(records of one discipline or more)
                {
                    // No name filter
                    if (string.IsNullOrWhiteSpace(nameFilter))
                    {
                        // Without a name filter, works whose own discipline is named "All" are
                        // kept alongside the chosen disciplines. With a name filter (the next
                        // branch), only the chosen discipline IDs are kept.
                        workList = db.Work.Include("Project")
                            .Include("Folder")
                            .Include("Discipline")
                            .Where(r => r.ProjectID == projectID && (disciplineIDs.Contains(r.DisciplineID) || r.Discipline.Name == "All"))
                            .OrderBy(r => r.Name)
                            .ToList();
                    }
                    else // user applied a name filter
                    {
                        workList = db.Work.Include("Project")
                            .Include("Folder")
                            .Include("Discipline")
                            .Where(r => r.ProjectID == projectID && disciplineIDs.Contains(r.DisciplineID) && r.Name.Contains(nameFilter))
                            .OrderBy(r => r.Name)
                            .ToList();
                    }
                }

                // Fixed list of work IDs, used only in the branch below.
                int[] fixedWorkIds = new int[] { 4873, 6462, 6829, 7172, 5168, 4874, 4883, 5803, 7454, 8045, 8131, 8180 };

                // Company 2 projevts that isn't accessable by users others than the users who are assigned to it
                if (csAppConfig.CompanyID == 2
                    && (
                        projectID == 473    // Quality check
                        ))
                {
                    // For that one company and project, the list already filtered above is
                    // narrowed to the fixed IDs. The user's assignments are not checked, and
                    // userID is not used in this branch.
                    workList = workList.Where(r => fixedWorkIds.Contains(r.ID)).ToList();

                    // Hour totals are fetched only for the works left after filtering and are then
                    // matched in memory. A work with no logged hours gets 0.
                    List<int> workIDs = workList.Select(r => r.ID).ToList();

                    // Get grouped totals by WorkID (basic aggregation, EF-compatible)
                    var afford = db.WorkAfford
                        .Where(r => r.ProjectID == projectID && workIDs.Contains(r.WorkID))
                        .GroupBy(r => r.WorkID)
                        .Select(g => new { WorkID = g.Key, Hours = g.Sum(a => a.Hours) })
                        .ToList();

                    Dictionary<int, double> hoursByWork = afford.ToDictionary(g => g.WorkID, g => g.Hours);

                    // This mapping also fills FolderID and DisciplineID, which the other branch
                    // leaves unset.
                    return workList.Select(r => new csWork()
                    {
                        ID = r.ID,
                        ProjectName = r.Project.Name,
                        FolderName = r.Folder.Name,
                        FolderID = r.FolderID,
                        DisciplineID = r.DisciplineID,
                        DisciplineName = (r.Discipline != null) ? r.Discipline.Name.ToString() : "",
                        Name = r.Name,
                        Type = r.Type,
                        EstimatedHours = r.EstimatedDuration * csAppConfig.companyDayWorkHour,
                        CurrentTotalHours = (hoursByWork.ContainsKey(r.ID)) ? hoursByWork[r.ID] : 0,
                        IsCompleted = r.Completed,
                        ResourceId = r.ResourceID,
                        IsStarted = r.IsStarted,
                        ActivationId = r.ActivationID
                    })
                    .ToList();
                }

                else
                {
                    // Otherwise only works where the user is the assignee or the controller of an
                    // Assignment in this project are kept. Assignments with a null WorkID are
                    // excluded before the work's ID is read.
                    List<int> assignedWorkIDs = db.Assignment
                        .Where(r => r.ProjectID == projectID && (r.AssignedToID == userID || r.ControllerID == userID) && r.WorkID != null)
                        .Select(r => r.Work.ID)
                        .ToList();

                    // The assignment filter is applied in memory to the list already loaded, so
                    // the discipline and name filters above still hold.
                    workList = workList.Where(r => assignedWorkIDs.Contains(r.ID)).ToList();

                    List<int> workIDs = workList.Select(r => r.ID).ToList();

                    // Get grouped totals by WorkID (basic aggregation, EF-compatible)
                    var afford = db.WorkAfford
                        .Where(r => r.ProjectID == projectID && workIDs.Contains(r.WorkID))
                        .GroupBy(r => r.WorkID)
                        .Select(g => new { WorkID = g.Key, Hours = g.Sum(a => a.Hours) })
                        .ToList();

                    // Same aggregation and mapping as the other branch, except that FolderID and
                    // DisciplineID are not set.
                    Dictionary<int, double> hoursByWork = afford.ToDictionary(g => g.WorkID, g => g.Hours);

                    return workList.Select(r => new csWork()
                    {
                        ID = r.ID,
                        ProjectName = r.Project.Name,
                        FolderName = r.Folder.Name,
                        Name = r.Name,
                        Type = r.Type,
                        DisciplineName = (r.Discipline != null) ? r.Discipline.Name.ToString() : "",
                        EstimatedHours = r.EstimatedDuration * csAppConfig.companyDayWorkHour,
                        CurrentTotalHours = (hoursByWork.ContainsKey(r.ID)) ? hoursByWork[r.ID] : 0,
                        IsCompleted = r.Completed,
                        ResourceId = r.ResourceID,
                        IsStarted = r.IsStarted,
                        ActivationId = r.ActivationID
                    })
                    .ToList();
                }
            }
        }

        /// <summary>
        /// Loads one work and maps it with ConvertToObject. The mapping runs inside the using
        /// block, so the context is still open while the Project and Folder navigation properties
        /// are read.
        /// </summary>
        internal static csWork getWorkObject(int workID)
        {
            using (var db = new scheduleClientEntities())
            {
                var work = db.Work
                    .Where(r => r.ID == workID)
                    .FirstOrDefault();

                return ConvertToObject(work);
            }
        }

        /// <summary>
        /// Builds "ProjectName-WorkName" inside the query, and returns null when no work has this
        /// ID.
        /// </summary>
        internal static string getWorkNameByWorkId(int workID)
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Work
                    .Where(r => r.ID == workID)
                    .Select(r => r.Project.Name + "-" + r.Name)
                    .FirstOrDefault();
            }
        }

        /// <summary>
        /// Maps a Work entity to csWork, giving the estimate both in days and in hours via
        /// companyDayWorkHour. Unlike the list mappings above, it does not set CurrentTotalHours or
        /// DisciplineName.
        /// </summary>
        private static csWork ConvertToObject(Work r)
        {
            return new csWork()
            {
                ID = r.ID,
                ProjectName = r.Project.Name,
                FolderName = r.Folder.Name,
                Name = r.Name,
                Type = r.Type,
                JDOC = r.JDOC,
                WBS = r.WBS,
                Sheet = r.Sheet,
                FolderID = r.FolderID,
                DisciplineID = r.DisciplineID,
                Title = r.Title,
                Subtitle = r.Subtitle,
                EstimatedHours = r.EstimatedDuration * csAppConfig.companyDayWorkHour,
                EstimatedDays = r.EstimatedDuration,
                IsCompleted = r.Completed,
                DrawingNo = r.DrawingNo,
                StartDate = r.StartDate,
                EndDate = r.EndDate,
                ResourceId = r.ResourceID,
                IsStarted = r.IsStarted,
                ActivationId = r.ActivationID
            };
        }

        /// <summary>
        /// Deletes the given works together with the rows that refer to them, all in one
        /// SaveChanges. The dependent rows are assignment messages and their assignments, QA report
        /// items and their reports, and afford and detail rows. Every removal is only marked in the
        /// context until the final save, which commits all of them together.
        /// </summary>
        internal static void deleteRecords(List<int> workIds)
        {
            using (var db = new scheduleClientEntities())
            {
                // preparing the Assignment and related tables to be deleted

                var assignments = db.Assignment
                    .Where(r => workIds.Contains((int)r.WorkID))
                    .ToList();

                // The IDs of the assignments being removed are collected to find the messages
                // attached to them.
                var relatedAssignmentIds = assignments.Select(r => r.ID).ToList();

                // NOTE: you can remove it if and only id the AssignmentMessage table doesn't have relation
                var assignmentMessages = db.AssignmentMessage
                    .Where(r => relatedAssignmentIds.Contains(r.AssignmentID))
                    .ToList();

                // Messages are marked for removal along with the assignments they belong to.
                db.AssignmentMessage.RemoveRange(assignmentMessages);
                db.Assignment.RemoveRange(assignments);

                // preparing the QA Report and related tables to be deleted

                var reports = db.QAReport
                    .Where(r => workIds.Contains(r.WorkID))
                    .ToList(); 

                // The IDs of the reports being removed are collected to find their items.
                var relatedReportIds = reports.Select(r => r.ID).ToList();

                // NOTE: you can remove it if and only id the QAReportItem table doesn't have relation
                var reportItems = db.QAReportItem
                    .Where(r => relatedReportIds.Contains(r.QAReportID))
                    .ToList();

                db.QAReportItem.RemoveRange(reportItems);
                db.QAReport.RemoveRange(reports);

                // preparing the work and related tables to be deleted

                var relatedWork = db.Work
                    .Where(r => workIds.Contains(r.ID))
                    .ToList();

                // for usage reports, and it only have to be deleted MANUALLY
                var relatedWorkAfford = db.WorkAfford
                    .Where(r => workIds.Contains(r.WorkID))
                    .ToList();

                db.WorkAfford.RemoveRange(relatedWorkAfford);

                // for work unit progress report
                var relatedWorkDetail = db.WorkDetail
                    .Where(r => workIds.Contains(r.WorkID))
                    .ToList();

                db.WorkDetail.RemoveRange(relatedWorkDetail);

                // The works themselves are marked last, and the single save below writes every
                // marked removal.
                db.Work.RemoveRange(relatedWork);
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Overwrites every editable column of an existing work from the csWork. It also copies the
        /// new name into the WorkName of each Assignment that points to the work, so those
        /// assignments show the current name. Unlike the import path, null text stays null and a
        /// blank Title is stored as given. A blank ActivationId clears the stored value to null.
        /// </summary>
        internal static void updateRecord(csWork work)
        {
            using (var db = new scheduleClientEntities())
            {
                var relatedWork = db.Work.Where(r => r.ID == work.ID).FirstOrDefault();

                var relatedAssignments = db.Assignment.Where(r => r.WorkID == work.ID).ToList();
                // Assignment names are changed on tracked entities, so the same SaveChanges writes
                // them together with the work.
                relatedAssignments.ForEach(item => item.WorkName = work.Name);

                relatedWork.JDOC = work.JDOC;
                relatedWork.WBS = work.WBS;
                relatedWork.Sheet = work.Sheet;
                relatedWork.FolderID = work.FolderID;
                relatedWork.DisciplineID = work.DisciplineID;
                relatedWork.Title = work.Title;
                relatedWork.Subtitle = work.Subtitle;
                relatedWork.Name = work.Name;
                ApplyEstimatedDurationChange(relatedWork, work.EstimatedDays);
                relatedWork.Type = work.Type;
                relatedWork.Completed = work.IsCompleted;
                relatedWork.DrawingNo = work.DrawingNo;

                relatedWork.StartDate = work.StartDate;
                relatedWork.EndDate = work.EndDate;

                relatedWork.ResourceID = work.ResourceId;
                relatedWork.IsStarted = work.IsStarted;
                relatedWork.ActivationID = string.IsNullOrWhiteSpace(work.ActivationId) ? null : work.ActivationId.Trim();

                db.SaveChanges();
            }
        }

        /// <summary>
        /// Moves the listed works to one folder and one discipline in a single save. IDs that are
        /// not found are ignored.
        /// </summary>
        internal static void updateRecordsPhaseDiscipline(List<int> workIds, int folderId, int disciplineId)
        {
            using (var db = new scheduleClientEntities())
            {
                var works = db.Work.Where(r => workIds.Contains(r.ID)).ToList();
                foreach (var item in works)
                {
                    item.FolderID = folderId;
                    item.DisciplineID = disciplineId;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Imports a list of works into a project. Folder and discipline names are resolved to IDs,
        /// existing rows are matched by the normalized key, and the user is asked once how to treat
        /// all matches. ActivationIds are checked before any work is changed. It returns false
        /// after showing a message on cancel, on repeated or clashing ActivationIds, or on a failed
        /// save, and true when the save succeeds. The FolderID and DisciplineID of the csWork
        /// objects passed in are overwritten.
        /// </summary>
        internal static bool CreateOrUpdateRecords(List<csWork> works, int projectID)
        {
            using (var db = new scheduleClientEntities())
            {
                // Folders are matched by name among the company's own, as the disciplines are. An
                // unknown folder name gives FolderID 0, which the foreign key on Work.FolderID
                // rejects at the save, so the whole import fails.
                var folders = db.Folder.Where(r => r.CompanyID == csAppConfig.CompanyID).ToList();
                var disciplines = db.Discipline.Where(r => r.CompanyID == csAppConfig.CompanyID).ToList();

                // Discipline names that are not found fall back to a discipline named "General",
                // which is created for the company if it is missing.
                var generalDiscipline = disciplines.FirstOrDefault(r => r.Name == "General");
                if (generalDiscipline == null)
                {
                    generalDiscipline = db.Discipline.Add(new Discipline
                    {
                        Name = "General",
                        CompanyID = csAppConfig.CompanyID
                    });
                    // Saved at once so the new discipline has its database ID before works point
                    // to it. This row stays even if the import is cancelled later.
                    db.SaveChanges();
                    disciplines.Add(generalDiscipline); // So matching works in the next loop
                }

                works.ForEach(r =>
                {
                    r.FolderID = folders.FirstOrDefault(m => m.Name == r.FolderName)?.ID ?? 0;
                });

                works.ForEach(r =>
                {
                    // The lookup is an exact, case-sensitive comparison in memory. Example:
                    // DisciplineName "Civil" gets Civil's ID when the company has that discipline,
                    // and the General ID otherwise.
                    r.DisciplineID = disciplines.FirstOrDefault(m => m.Name == r.DisciplineName)?.ID ?? generalDiscipline.ID;
                });

                var existingWorks = GetExistingWorksDictionary(db, projectID);
                // Counts the incoming works whose key matches a stored row and passes that count
                // to the conflict dialog. Two incoming works with the same matching key count
                // twice.
                var updatedWorksCount = works.Where(r => existingWorks.ContainsKey(BuildWorkKey(r))).Count();

                ConflictResult? conflictResult;
                if (!TryGetConflictDecision(updatedWorksCount, out conflictResult))
                {
                    return false;
                }

                // Finds ActivationIds that occur more than once within the import itself, compared
                // after trimming, with blanks and "0" ignored. Any such repeat aborts the import
                // before any work is changed.
                var incomingActivationIds = works
                    .Where(r => HasRealActivationId(r.ActivationId))
                    .GroupBy(r => r.ActivationId.Trim())
                    .Where(g => g.Count() > 1)
                    .Select(g => g.Key)
                    .OrderBy(id => id)
                    .ToList();

                if (incomingActivationIds.Any())
                {
                    AppMessageBox.Show(
                        "Duplicate ActivationId values were found in the import file:\n\n" +
                        string.Join(", ", incomingActivationIds),
                        "DUPLICATE ACTIVATION ID",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                    return false;
                }

                // Maps each real ActivationId already in the Work table, across all projects, to
                // the ID of a row that holds it. The values are filtered again in memory because
                // HasRealActivationId cannot run in SQL. When several rows share a value, the
                // first row is taken.
                var existingActivationOwners = db.Work
                    .Where(w => w.ActivationID != null && w.ActivationID != "")
                    .Select(w => new { w.ID, w.ActivationID })
                    .ToList()
                    .Where(x => HasRealActivationId(x.ActivationID))
                    .GroupBy(x => x.ActivationID.Trim())
                    .ToDictionary(g => g.Key, g => g.First().ID);

                // An incoming ActivationId clashes when a stored row holds it and that row is not
                // the one the incoming work matches by key. Example: stored work 10 holds "55". An
                // incoming work whose key matches work 10 may keep "55", but a new work, or one
                // matching work 11, that carries "55" is rejected.
                var activationIdConflicts = works
                    .Where(r => HasRealActivationId(r.ActivationId))
                    .Select(r => new { Work = r, Key = BuildWorkKey(r) })
                    .Where(x =>
                    {
                        if (!existingActivationOwners.TryGetValue(x.Work.ActivationId.Trim(), out var existingOwnerId))
                        {
                            return false;
                        }

                        return !existingWorks.TryGetValue(x.Key, out var matchedWork) || matchedWork.ID != existingOwnerId;
                    })
                    .ToList();

                if (activationIdConflicts.Any())
                {
                    var conflictMessage = "The following ActivationId values already belong to another work:\n\n";

                    foreach (var conflict in activationIdConflicts)
                    {
                        conflictMessage += $"{conflict.Work.ActivationId} -> {conflict.Work.Name}\n";
                    }

                    AppMessageBox.Show(
                        conflictMessage,
                        "ACTIVATION ID CONFLICT",
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Warning
                    );
                    return false;
                }

                // Applies the import. Matched rows are updated unless the user chose SkipExisting,
                // and unmatched works are added as new rows. Nothing reaches the database until
                // the SaveChanges below.
                foreach (var item in works)
                {
                    var key = BuildWorkKey(item);

                    if (existingWorks.TryGetValue(key, out var existingWork))
                    {
                        if (conflictResult == ConflictResult.SkipExisting)
                        {
                            continue; // do not update existing
                        }

                        // A matched row keeps its Name, Type and Completed values. A blank or "0"
                        // ActivationId leaves the stored value as it is.
                        ApplyEstimatedDurationChange(existingWork, item.EstimatedDays);
                        existingWork.JDOC = item.JDOC;
                        existingWork.WBS = item.WBS;
                        existingWork.Sheet = item.Sheet;
                        existingWork.FolderID = item.FolderID;
                        existingWork.DisciplineID = item.DisciplineID;
                        existingWork.Title = string.IsNullOrWhiteSpace(item.Title) ? item.Name : item.Title;
                        existingWork.Subtitle = string.IsNullOrWhiteSpace(item.Subtitle) ? "" : item.Subtitle;
                        existingWork.StartDate = item.StartDate;
                        existingWork.EndDate = item.EndDate;
                        existingWork.DrawingNo = item.DrawingNo;
                        existingWork.ResourceID = item.ResourceId;
                        existingWork.IsStarted = item.IsStarted;
                        if (HasRealActivationId(item.ActivationId))
                        {
                            existingWork.ActivationID = item.ActivationId.Trim();
                        }
                    }
                    else
                    {
                        // New rows get Type "Scope" whatever the input, start as not completed,
                        // and record the current user from Settings as the adder.
                        db.Work.Add(new Work
                        {
                            Name = item.Name,

                            // Project
                            ProjectID = projectID,
                            DisciplineID = item.DisciplineID,
                            DrawingNo = item.DrawingNo,

                            // Details
                            EstimatedDuration = item.EstimatedDays,
                            
                            Completed = false,
                            Type = "Scope", // initially by default
                            AddedByID = Settings.Default.userId,

                            JDOC = item.JDOC,
                            WBS = item.WBS,
                            Sheet = item.Sheet,
                            FolderID = item.FolderID,
                            Title = string.IsNullOrWhiteSpace(item.Title) ? item.Name : item.Title,
                            Subtitle = string.IsNullOrWhiteSpace(item.Subtitle) ? "" : item.Subtitle,
                            StartDate = item.StartDate,
                            EndDate = item.EndDate,
                            ResourceID = item.ResourceId,
                            IsStarted = item.IsStarted,
                            ActivationID = HasRealActivationId(item.ActivationId) ? item.ActivationId.Trim() : null
                        });
                    }
                }

                // Validation errors are joined into one message that lists each property with its
                // error, and any other failure shows its exception message. Both cases return
                // false with no work saved.
                try
                {
                    db.SaveChanges();
                }
                catch (DbEntityValidationException ex)
                {
                    // Loop through entity & property validation errors to extract meaningful messages
                    string errorMessages = "";
                    foreach (var validationError in ex.EntityValidationErrors)
                    {
                        foreach (var validationProperty in validationError.ValidationErrors)
                        {
                            errorMessages += $"Property: {validationProperty.PropertyName} Error: {validationProperty.ErrorMessage}\n";
                        }
                    }

                    // Show the detailed validation error message
                    AppMessageBox.Show(errorMessages, "Validation Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false; // Indicate failure due to validation issues
                }
                catch (Exception ex)
                {
                    AppMessageBox.Show(ex.Message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Returns every Work row of every project, without eager loading of navigation properties.
        /// </summary>
        internal static List<Work> getWorkRecords()
        {
            using (var db = new scheduleClientEntities())
            {
                return db.Work
                    .ToList();
            }
        }

        /// <summary>
        /// Sets Completed on each listed work that exists, in one save. Unknown IDs are ignored.
        /// </summary>
        internal static void updateStatus(List<int> workIDs, bool isCompleted)
        {
            using (var db = new scheduleClientEntities())
            {
                var works = db.Work.Where(r => workIDs.Contains(r.ID)).ToList();
                foreach (Work item in works)
                {
                    item.Completed = isCompleted;
                }
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns false both for a work that is not completed and for an ID that matches no work.
        /// </summary>
        internal static bool isCompleted(int workID)
        {
            using (var db = new scheduleClientEntities())
            {
                var work = db.Work.Where(r => r.ID == workID).FirstOrDefault();
                return work?.Completed ?? false;
            }
        }
    }
}
