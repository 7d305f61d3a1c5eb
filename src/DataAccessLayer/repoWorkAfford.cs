/*
 * Reads and updates WorkAfford hour entries. Each entry ties a work item, person and project to a
 * date, a number of hours and a status string. Every method that touches the database opens its
 * own scheduleClientEntities context and disposes it before returning, so no tracked state is
 * shared between calls. The approval methods change entry status and move the matching Pending
 * Assignment to In Progress. The progress methods compare, per folder and discipline, a planned
 * weight from schedule dates with an actual weight from logged hours divided by
 * csAppConfig.WorkHoursPerDay, both as fractions of estimated duration. The listing methods filter
 * entries by date, project, status text and the current user's hierarchy from Settings.Default,
 * and ConvertRecsToObjects flattens the rows into csWorkAfford objects.
 */
using BraraVel.Logic.Dto;
using BraraVel.Logic.Handlers;
using BraraVel.Logic.Objects;
using BraraVel.Properties;
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.DataAccessLayer
{
    class repoWorkAfford
    {
        /// <summary>
        /// Sets the status of entry recId, promotes the matching assignment and records userId's
        /// newest approval date. All three changes are written by one SaveChanges inside one
        /// transaction, so they land together; any exception rolls back and is rethrown to the
        /// caller.
        /// </summary>
        internal static void ApproveWorkAfford(int recId, int userId, DateTime mostRecentDate, string newStatus)
        {
            using (var db = new scheduleClientEntities())
            {
                using (var transaction = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Projecting to an anonymous type loads no tracked WorkAfford, so the
                        // key-only stub attached below cannot clash with an already tracked
                        // instance that has the same ID.
                        var info = db.WorkAfford
                            .Where(x => x.ID == recId)
                            .Select(x => new { x.ID, x.WorkID, x.PersonID })
                            .FirstOrDefault();

                        // An unknown recId commits the empty transaction and returns without
                        // changing anything or reporting it.
                        if (info == null)
                        {
                            transaction.Commit();
                            return;
                        }

                        var assignment = db.Assignment
                            .FirstOrDefault(a => a.WorkID == info.WorkID && a.AssignedToID == info.PersonID);

                        // Only a Pending assignment moves forward; an assignment in any other
                        // status keeps its status and start date. If no assignment matches, the
                        // entry status is still updated.
                        if (assignment != null && assignment.Status == "Pending")
                        {
                            assignment.Status = "In Progress";
                            assignment.ProgressStartDate = DateTime.Now;
                        }

                        // Attaching a key-only stub and flagging only Status as modified makes
                        // SaveChanges update that one column and leave the entry's other columns
                        // as they are.
                        var entity = new WorkAfford { ID = recId };
                        db.WorkAfford.Attach(entity);
                        entity.Status = newStatus;
                        db.Entry(entity).Property(x => x.Status).IsModified = true;

                        // Keeps a single row per master user holding the latest approval date
                        // seen. If the stored value is day 10, passing day 8 leaves it at day 10
                        // and passing day 12 replaces it.
                        var existing = db.MasterApproveDate
                            .FirstOrDefault(r => r.MasterUserID == userId);

                        if (existing == null)
                        {
                            db.MasterApproveDate.Add(new MasterApproveDate { MasterUserID = userId, MostRecentApproveDate = mostRecentDate });
                        }
                        else if (existing.MostRecentApproveDate < mostRecentDate)
                        {
                            existing.MostRecentApproveDate = mostRecentDate;
                        }

                        db.SaveChanges();
                        transaction.Commit();
                    }
                    catch
                    {
                        transaction.Rollback();
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Uses two round trips: the project's work IDs are loaded first and then used in a
        /// Contains filter. Entries whose status contains "Rejected" anywhere, such as TLRejected
        /// or DMRejected, are dropped, while a null status is kept by the explicit null check.
        /// </summary>
        public static List<WorkAfford> GetAffordsByProject(int projectId)
        {
            using (var db = new scheduleClientEntities())
            {
                var workIds = db.Work.Where(w => w.ProjectID == projectId).Select(w => w.ID).ToList();

                return db.WorkAfford
                    .Where(a => workIds.Contains(a.WorkID) && (a.Status == null || !a.Status.Contains("Rejected")))
                    .ToList();
            }
        }

        /// <summary>
        /// Builds one grid row per work of the project, including works with no entries, whose
        /// Actual is 0. Only entries dated on or before filterDate count, and rejected ones are
        /// excluded as in GetAffordsByProject.
        /// </summary>
        public static List<WorkGridDto> GetAllWorksForGrid(int projectId, DateTime filterDate)
        {
            using (var db = new scheduleClientEntities())
            {
                var works = db.Work.Where(w => w.ProjectID == projectId).ToList();
                var workIds = works.Select(w => w.ID).ToList();

                var affords = db.WorkAfford
                    .Where(a => workIds.Contains(a.WorkID)
                             && a.Date <= filterDate
                             && (a.Status == null || !a.Status.Contains("Rejected")))
                    .ToList();

                var result = new List<WorkGridDto>();

                foreach (var w in works)
                {
                    // Actual is expressed in days: 16 logged hours with WorkHoursPerDay 8 give an
                    // Actual of 2.
                    var actual = affords.Where(a => a.WorkID == w.ID).Sum(a => a.Hours);

                    result.Add(new WorkGridDto
                    {
                        WorkId = w.ID,
                        Name = w.Name,
                        Phase = w.Folder.Name,
                        DrawingNo = w.DrawingNo,
                        Discipline = w.Discipline.Name,
                        StartDate = w.StartDate,
                        EndDate = w.EndDate,
                        Estimated = w.EstimatedDuration,
                        Actual = actual / csAppConfig.WorkHoursPerDay,
                        Completed = w.Completed,
                        EstFromActual = w.EstimatedDurationFromActual
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Performs the same calculation as GetDisciplineProgress, but for every folder and
        /// discipline group at once. It needs only two queries in total, where
        /// GetDisciplineProgress queries once for each work.
        /// </summary>
        internal static List<Logic.Objects.DisciplineProgressDto> GetAllProgress(int projectId, DateTime filterDate, bool actualMode)
        {
            using (var db = new scheduleClientEntities())
            {
                // ── 1. Fetch all works + affords ONCE ──────────────────────────
                var works = db.Work
                    .Where(w => w.ProjectID == projectId)
                    .ToList();

                var workIds = works.Select(w => w.ID).ToList();

                var affords = db.WorkAfford
                    .Where(a => workIds.Contains(a.WorkID)
                             && a.Date <= filterDate
                             && (a.Status == null || !a.Status.Contains("Rejected")))
                    .ToList();

                // ── 2. Compute progress per folder+discipline group in memory ───
                var result = new List<Logic.Objects.DisciplineProgressDto>();

                // Groups by the pair of folder name and discipline name, so works whose folders
                // share a name and whose disciplines share a name fall into one group.
                var groups = works.GroupBy(w => new { FolderName = w.Folder.Name, DisciplineName = w.Discipline.Name });

                foreach (var group in groups)
                {
                    double totalEst = group.Sum(w => w.EstimatedDuration);
                    // A group whose estimates add up to zero produces no row at all, which keeps
                    // the ratios below from dividing by zero.
                    if (totalEst == 0) continue;

                    double totalPlanned = 0;
                    double totalActual = 0;

                    foreach (var w in group)
                    {
                        // ----- اللحظي (Planned)
                        if (w.Completed)
                        {
                            // A completed work counts its full estimate as both planned and
                            // actual, whatever its dates or logged hours.
                            totalPlanned += w.EstimatedDuration;
                            totalActual += w.EstimatedDuration;
                            continue;
                        }

                        // حساب اللحظي بنفس منطق GetDisciplineProgress
                        if (w.StartDate.HasValue && w.EndDate.HasValue)
                        {
                            // Planned weight is added only for works that have both dates and that
                            // start on or before filterDate's day. Works missing either date add
                            // nothing to planned but still add their logged hours to actual.
                            if (filterDate.AddDays(1) > w.StartDate.Value)
                            {
                                // Once filterDate reaches the end date, the whole estimate is
                                // planned.
                                if (filterDate >= w.EndDate.Value)
                                {
                                    totalPlanned += w.EstimatedDuration;
                                }
                                else
                                {
                                    // Both counts include the day itself through AddDays(1). For a
                                    // work from day 1 to day 10 on filterDate day 4, workDays is
                                    // 10 and passedDays is 4, so 40% of the estimate is planned.
                                    double workDays = (w.EndDate.Value.AddDays(1) - w.StartDate.Value).TotalDays;
                                    double passedDays = (filterDate.AddDays(1) - w.StartDate.Value).TotalDays;
                                    totalPlanned += w.EstimatedDuration * (passedDays / workDays);
                                }
                            }
                        }

                        // ----- الفعلي (Actual)
                        var actualHours = affords
                            .Where(a => a.WorkID == w.ID)
                            .Sum(a => a.Hours);

                        // Hours are converted to days, so an overrun work can push totalActual
                        // above the estimate and the ratio above 1.
                        totalActual += actualHours / csAppConfig.WorkHoursPerDay;
                    }

                    // Example: two works with estimates 10 and 20 and planned values 4 and 20 give
                    // a plannedRatio of 24 / 30 = 0.8.
                    double plannedRatio = totalPlanned / totalEst;
                    double actualRatio = totalActual / totalEst;

                    result.Add(new Logic.Objects.DisciplineProgressDto
                    {
                        Folder = group.Key.FolderName,
                        Discipline = group.Key.DisciplineName,
                        PlannedRatio = plannedRatio,
                        ActualRatio = actualRatio
                    });
                }

                return result;
            }
        }

        /// <summary>
        /// Returns the project's entries of every status, grouped by WorkID. filterDate is
        /// truncated to midnight, so an entry dated later on that same day with a time part is
        /// excluded. The Include calls load Project, User and Work in the same query that the
        /// mapping below reads them from.
        /// </summary>
        public static Dictionary<int, List<csWorkAfford>> GetWorkAffordDictionary(int projectID, DateTime filterDate)
        {
            var result = new Dictionary<int, List<csWorkAfford>>();
            var endDate = filterDate.Date;

            using (var db = new scheduleClientEntities())
            {
                var rawList = db.WorkAfford
                    .Where(a => a.ProjectID == projectID && a.Date <= endDate)
                    .Include(a => a.Project)
                    .Include(a => a.User)
                    .Include(a => a.Work)
                    .ToList();

                foreach (var wa in rawList)
                {
                    var afford = new csWorkAfford
                    {
                        ID = wa.ID,
                        ProjectID = wa.ProjectID,
                        WorkID = wa.WorkID,
                        PersonID = wa.PersonID,
                        Details = wa.Detail,
                        ProjectName = wa.Project.Name,
                        PersonName = wa.User.Name,
                        WorkName = wa.Work.Name,
                        Hours = wa.Hours,
                        Date = wa.Date,
                        Status = wa.Status
                    };

                    // Each work's list is created the first time one of its entries appears;
                    // entries keep the order of the query results.
                    if (!result.ContainsKey(wa.WorkID))
                        result[wa.WorkID] = new List<csWorkAfford>();
                    result[wa.WorkID].Add(afford);
                }
            }

            return result;
        }

        /// <summary>
        /// Returns the (planned, actual) ratios for one folder and discipline, with the same rules
        /// as GetAllProgress. Actual hours are summed in SQL with one query per work.
        /// </summary>
        internal static (double Planned, double Actual) GetDisciplineProgress(int projectId, string folder, string discipline, DateTime filterDate, bool actualMode)
        {
            using (var db = new scheduleClientEntities())
            {
                var works = db.Work
                    .Where(w =>
                        w.ProjectID == projectId &&
                        w.Folder.Name == folder &&
                        w.Discipline.Name == discipline)
                    .ToList();

                double totalEst = works.Sum(w => w.EstimatedDuration);
                // Returns (0, 0) when no works match or when all of their estimates are zero.
                if (totalEst == 0) return (0, 0);

                double totalPlanned = 0;
                double totalActual = 0;

                foreach (var w in works)
                {
                    // ---------------- الوزن اللحظي: التصميم المنتهي
                    if (w.Completed)
                    {
                        totalPlanned += w.EstimatedDuration;
                        totalActual += w.EstimatedDuration;
                        continue;
                    }

                    // ---------------- الوزن اللحظي: نسبة الزمن
                    if (w.StartDate.HasValue && w.EndDate.HasValue)
                    {
                        if (filterDate.AddDays(1) > w.StartDate.Value)
                        {
                            if (filterDate >= w.EndDate.Value)
                            {
                                totalPlanned += w.EstimatedDuration;
                            }
                            else
                            {
                                double workDays = (w.EndDate.Value.AddDays(1) - w.StartDate.Value).TotalDays;
                                double passedDays = (filterDate.AddDays(1) - w.StartDate.Value).TotalDays;
                                totalPlanned += w.EstimatedDuration * (passedDays / workDays);
                            }
                        }
                    }

                    // ---------------- الوزن الفعلي: من الساعات المعتمدة
                    var actualHours = db.WorkAfford
                        .Where(a => a.WorkID == w.ID
                                 && a.Date <= filterDate
                                 && (a.Status == null || !a.Status.Contains("Rejected")))
                        .Sum(a => (double?)a.Hours) ?? 0;

                    totalActual += actualHours / csAppConfig.WorkHoursPerDay;
                }

                return (totalPlanned / totalEst, totalActual / totalEst);
            }
        }

        /// <summary>
        /// Returns entries whose status contains "Approved" and whose date lies in the range, with
        /// both ends included. Without a project, and for non-Administrators with a project, only
        /// entries of the current user and that user's children from repoHierarchy.getChildUsers
        /// are returned. An Administrator filtering by project sees every person's entries.
        /// </summary>
        internal static List<csWorkAfford> getObjectsBetweenDates(DateTime startDate, DateTime endDate, int? projectID = null)
        {
            var csRelations = repoHierarchy.getChildUsers(Settings.Default.userId);
            var childUserIDs = csRelations.Select(r => r.ChildID).Distinct().ToList();
            // The current user is added to the list so that their own entries are included
            // alongside their children's.
            childUserIDs.Add(Settings.Default.userId);

            using (var dbContext = new scheduleClientEntities())
            {
                List<WorkAfford> recs;

                if (projectID == null)
                {
                    recs = dbContext.WorkAfford
                        .Where(r => r.Date >= startDate
                                 && r.Date <= endDate
                                 && r.Status.Contains("Approved")
                                 && childUserIDs.Contains(r.PersonID))
                        .ToList();
                }
                else if (Settings.Default.userStatus == "Administrator")
                {
                    recs = dbContext.WorkAfford
                        .Where(r => r.Date >= startDate
                                 && r.Date <= endDate
                                 && r.ProjectID == projectID
                                 && r.Status.Contains("Approved"))
                        .ToList();
                }
                else
                {
                    recs = dbContext.WorkAfford
                        .Where(r => r.Date >= startDate
                                 && r.Date <= endDate
                                 && r.ProjectID == projectID
                                 && r.Status.Contains("Approved")
                                 && childUserIDs.Contains(r.PersonID))
                        .ToList();
                }

                return ConvertRecsToObjects(recs);
            }
        }

        /// <summary>
        /// Unlike getObjectsBetweenDates, endDate is exclusive here and the status must match
        /// exactly. TeamLeader, Specialist and PME users get "TLApproved" and every other role gets
        /// "DMApproved". Persons come from the tree that getSubChildUsers fills through ref.
        /// </summary>
        internal static List<WorkAfford> getRecordsBetweenDates(DateTime startDate, DateTime endDate, int? projectID = null)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                string affordStatus;
                if (Settings.Default.userStatus == "TeamLeader" || Settings.Default.userStatus == "Specialist" || Settings.Default.userStatus == "PME")
                    affordStatus = "TLApproved";
                else
                    affordStatus = "DMApproved";

                var tree = new List<Hiearchy>();
                repoHierarchy.getSubChildUsers(dbContext, ref tree, Settings.Default.userId);
                var childIds = tree.Select(r => r.ChildUserID).ToList();

                if (projectID == null)
                {
                    // When CompanyID is 13 and no project is given, the status filter is skipped
                    // and entries of every status are returned.
                    if (csAppConfig.CompanyID == 13)
                        return dbContext.WorkAfford
                            .Where(r => r.Date >= startDate && r.Date < endDate && childIds.Contains(r.PersonID))
                            .ToList();
                    else
                        return dbContext.WorkAfford
                            .Where(r => r.Date >= startDate && r.Date < endDate && r.Status == affordStatus && childIds.Contains(r.PersonID))
                            .ToList();
                }
                else
                {
                    return dbContext.WorkAfford
                        .Where(r => r.Date >= startDate && r.Date < endDate && r.ProjectID == projectID && r.Status == affordStatus && childIds.Contains(r.PersonID))
                        .ToList();
                }
            }
        }

        /// <summary>
        /// Returns the date of each DMRejected entry of the user; dates can repeat, and TLRejected
        /// entries are not included.
        /// </summary>
        internal static List<DateTime> getRejectUserAffords(int userId)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                return dbContext.WorkAfford
                    .Where(r => r.PersonID == userId && r.Status == "DMRejected")
                    .Select(r => r.Date)
                    .ToList();
            }
        }

        /// <summary>
        /// Returns the project's entries for the listed works whose status contains "Approved", so
        /// both TL and DM approvals match.
        /// </summary>
        internal static List<WorkAfford> getAllWorkAffords(int projectID, List<int> workIDs)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                return dbContext.WorkAfford
                    .Where(r => workIDs.Contains(r.WorkID) && r.ProjectID == projectID && r.Status.Contains("Approved"))
                    .ToList();
            }
        }

        /// <summary>
        /// Loads the approved entries of the work and sums their hours in memory; a work with no
        /// such entries gives 0.
        /// </summary>
        internal static double GetTotalApprovedHoursByWorkId(int workID)
        {
            return getWorkAffordsByWorkId(workID).Sum(a => a.Hours);
        }

        internal static List<WorkAfford> getWorkAffordsByWorkId(int workID)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                return dbContext.WorkAfford
                    .Where(r => r.WorkID == workID && r.Status.Contains("Approved"))
                    .ToList();
            }
        }

        /// <summary>
        /// Assigns the same status to every listed entry and saves them with one SaveChanges. IDs
        /// that are not found are ignored, and duplicate IDs load each row only once.
        /// </summary>
        internal static void setStatusOfRecs(List<int> recIds, string status)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var recList = dbContext.WorkAfford.Where(r => recIds.Contains(r.ID)).ToList();
                foreach (var rec in recList)
                {
                    rec.Status = status;
                }
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the user's entries of every status, with startDate included and endDate
        /// excluded.
        /// </summary>
        internal static List<csWorkAfford> getUserAffords(int userId, DateTime startDate, DateTime endDate)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var recs = dbContext.WorkAfford
                    .Where(r => r.PersonID == userId && r.Date >= startDate && r.Date < endDate)
                    .ToList();
                return ConvertRecsToObjects(recs);
            }
        }

        /// <summary>
        /// Reads the Project, User, Work, Work.Folder and Work.Discipline navigations of each
        /// record. Callers invoke it inside their using block, while the context that loaded recs
        /// is still open. isRevision is read with .Value, so each record needs a non-null
        /// isRevision.
        /// </summary>
        private static List<csWorkAfford> ConvertRecsToObjects(List<WorkAfford> recs)
        {
            return recs.Select(r => new csWorkAfford
            {
                ID = r.ID,
                ProjectID = r.ProjectID,
                WorkID = r.WorkID,
                PersonID = r.PersonID,
                ProjectName = r.Project.Name,
                PersonName = r.User.Name,
                FolderName = r.Work.Folder.Name,
                WorkName = r.Work.Name,
                Hours = r.Hours,
                Date = r.Date,
                isRevision = r.isRevision.Value,
                DisciplineName = r.Work.Discipline.Name,
                DrawingNumber = r.Work.DrawingNo,
                ActivationId = r.Work.ActivationID
            }).ToList();
        }

        /// <summary>
        /// Collects entries waiting at the approver's level. Engineer children contribute their
        /// TLPending entries, and TeamLeader, Specialist or PME children contribute their DMPending
        /// entries. Children with any other status are ignored.
        /// </summary>
        internal static List<csWorkAfford> getPendingAffords(List<csRelation> childRelations)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var recList = new List<WorkAfford>();

                var engineerChildIDs = childRelations.Where(r => r.ChildStatus == "Engineer").Select(r => r.ChildID).ToList();
                var tlChildIDs = childRelations.Where(r => r.ChildStatus == "TeamLeader" || r.ChildStatus == "Specialist" || r.ChildStatus == "PME").Select(r => r.ChildID).ToList();
                // AddRange runs each query immediately, so both result sets are loaded before the
                // conversion.
                recList.AddRange(dbContext.WorkAfford.Where(r => engineerChildIDs.Contains(r.PersonID) && r.Status == "TLPending"));
                recList.AddRange(dbContext.WorkAfford.Where(r => tlChildIDs.Contains(r.PersonID) && r.Status == "DMPending"));

                return ConvertRecsToObjects(recList);
            }
        }

        /// <summary>
        /// Applies the Pending to In Progress step to each listed entry's assignment and saves
        /// after each change. When several entries share a work and person, the first one promotes
        /// the assignment and the rest find it already In Progress and leave it unchanged.
        /// </summary>
        internal static void setAssignmentStatusByWorkAfford(List<int> recIDs)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var workAffords = dbContext.WorkAfford.Where(r => recIDs.Contains(r.ID)).ToList();
                foreach (var wa in workAffords)
                {
                    int workId = wa.WorkID;
                    int personId = wa.PersonID;

                    var asgRec = dbContext.Assignment.Where(r => r.WorkID == workId && r.AssignedToID == personId).FirstOrDefault();
                    if (asgRec != null)
                    {
                        if (asgRec.Status == "Pending")
                        {
                            asgRec.Status = "In Progress";
                            asgRec.ProgressStartDate = System.DateTime.Now;
                            dbContext.SaveChanges();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stores only the reject text and leaves the entry's status unchanged. An entry with
        /// workAffordId must exist.
        /// </summary>
        internal static void setDashboardRejectReason(string text, int workAffordId)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var workAfford = dbContext.WorkAfford.Where(r => r.ID == workAffordId).FirstOrDefault();
                workAfford.RejectDetail = text;
                dbContext.SaveChanges();
            }
        }

        /// <summary>
        /// Same promotion as the list overload, but for a single work and person pair that is given
        /// directly.
        /// </summary>
        internal static void setAssignmentStatusByWorkAfford(int workID, int personID)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var asgRec = dbContext.Assignment.Where(r => r.WorkID == workID && r.AssignedToID == personID).FirstOrDefault();
                if (asgRec != null)
                {
                    if (asgRec.Status == "Pending")
                    {
                        asgRec.Status = "In Progress";
                        asgRec.ProgressStartDate = System.DateTime.Now;
                        dbContext.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the user's entries rejected at either level, TLRejected or DMRejected.
        /// </summary>
        internal static List<csWorkAfford> getRejectedAffords(int userID)
        {
            using (var dbContext = new scheduleClientEntities())
            {
                var recList = dbContext.WorkAfford.Where(r => r.PersonID == userID & (r.Status == "TLRejected" | r.Status == "DMRejected")).ToList();
                return ConvertRecsToObjects(recList);
            }
        }

        /// <summary>
        /// Sums the user's non-rejected hours for the week containing dateOfWorkEntry. The week's
        /// bounds come from csDateHandler.getWeekStartEnd and both ends are included. It returns 0
        /// when there are no entries.
        /// </summary>
        internal static double getThisWeekTotal(int userID, DateTime dateOfWorkEntry)
        {
            var weekDates = BraraVel.Logic.Handlers.csDateHandler.getWeekStartEnd(dateOfWorkEntry);
            DateTime startDate = weekDates.Item1;
            DateTime endDate = weekDates.Item2;

            using (var dbContext = new scheduleClientEntities())
            {
                var recList = dbContext.WorkAfford.Where(r => r.PersonID == userID & r.Date >= startDate & r.Date <= endDate & !r.Status.Contains("Rejected")).ToList();
                if (recList.Count() == 0) return 0;

                return recList.Select(r => r.Hours).Sum();
            }
        }
    }
}
