/*
 * Reads and writes assignment records through Entity Framework. It creates single or batch
 * assignments with duplicate checks, loads project or company assignment lists in several orders,
 * updates fields and status timestamps, deletes records together with their messages, and maps
 * records into csAssignment objects that carry the newest message ID. Each public method opens its
 * own scheduleClientEntities context and disposes it before returning. sortRecs and
 * transformToObjects are always called while that context is still open, because they read
 * navigation properties such as Project, Department and the linked users. A ProjectID of -1 means
 * every project of the company in csAppConfig.CompanyID.
 */
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System;
using BraraVel.Logic.Enums;
using BraraVel.Logic.Handlers;
using BraraVel.Logic.Objects;
using System.Data.Entity;
using System.Data.Entity.SqlServer;

namespace BraraVel.DataAccessLayer
{
    internal class repoAssignment
    {
        /// <summary>
        /// Returns AlreadyExist without writing anything when a stored record already has the same
        /// assignee, project, work ID and work name. Otherwise it inserts one row, stamping
        /// CreateDate with local time and taking ProgressStartDate from InProgressDate. Exceptions
        /// from SaveChanges are not caught and reach the caller.
        /// </summary>
        internal static csEnum.DatabaseRecordCreateResult createAssignment(csAssignment data)
        {
            using (var db = new scheduleClientEntities())
            {
                // The duplicate key ignores assigner, controller, department, status and deadline.
                // Two requests that differ only in those fields therefore count as the same
                // assignment.
                if(db.Assignment.Where(r => r.AssignedToID == data.AssignedToID && r.ProjectID == data.ProjectID && r.WorkID == data.WorkID && r.WorkName == data.WorkName).FirstOrDefault() != null)
                {
                    return csEnum.DatabaseRecordCreateResult.AlreadyExist;
                }
                db.Assignment.Add(new Assignment
                {
                    AssignedToID = data.AssignedToID,
                    AssignedByID = data.AssignedByID,
                    ControllerID = data.ControllerID,
                    ProjectID = data.ProjectID,
                    WorkID = data.WorkID,
                    DepartmentID = data.DepartmentID,
                    Priority = data.Priority,
                    WorkName = data.WorkName,
                    Status = data.Status,
                    Type = data.Type,
                    Deadline = data.Deadline,
                    CreateDate = DateTime.Now,
                    ProgressStartDate = data.InProgressDate
                });

                db.SaveChanges();
            }
            return csEnum.DatabaseRecordCreateResult.Successful;
        }

        /// <summary>
        /// Batch insert where each input names its assignee by name instead of by ID. Inputs whose
        /// name matches no user, or that collide with a stored record, are skipped and only raise
        /// the matching flag. All accepted rows are written by one SaveChanges at the end. The
        /// flags show only that at least one such case occurred, not which inputs were skipped.
        /// </summary>
        internal static (bool duplicateFound, bool userNotIdentified) createAssignments(List<csAssignment> assignments)
        {
            using (var db = new scheduleClientEntities())
            {
                bool duplicateFound = false;
                bool userNotIdentified = false;
                foreach (csAssignment data in assignments)
                {
                    // Names are compared in lower case, so "Ana" and "ana" match the same user.
                    // DefaultIfEmpty(-1) turns "no match" into -1. When several users share a
                    // name, First picks one of them with no ordering applied.
                    int assignedToId = db.User.Where(r => r.Name.ToLower() == data.AssignedToName.ToLower()).Select(r => r.ID).DefaultIfEmpty(-1).First();
                    if (assignedToId == -1)
                    {
                        userNotIdentified = true;
                        continue;
                    }

                    // The duplicate key here is assignee, project and work name; WorkID is not
                    // part of it, unlike createAssignment. The check queries stored rows, so
                    // entries added earlier in this same loop are not yet visible to it.
                    if (db.Assignment.Any(r => r.AssignedToID == assignedToId && r.ProjectID == data.ProjectID && r.WorkName == data.WorkName))
                    {
                        duplicateFound = true;
                        continue;
                    }
                    db.Assignment.Add(new Assignment
                    {
                        AssignedToID = assignedToId,
                        AssignedByID = data.AssignedByID,
                        ControllerID = data.ControllerID,
                        ProjectID = data.ProjectID,
                        WorkID = data.WorkID,
                        DepartmentID = data.DepartmentID,
                        Priority = data.Priority,
                        WorkName = data.WorkName,
                        Status = data.Status,
                        Type = data.Type,
                        Deadline = data.Deadline,
                        CreateDate = DateTime.Now,
                        ProgressStartDate = data.InProgressDate
                    });
                }

                // Runs even when every input was skipped; with nothing added it writes nothing.
                db.SaveChanges();
                return (duplicateFound, userNotIdentified);
            }
        }

        /// <summary>
        /// With -1 it loads every assignment of the configured company; any other ID loads that
        /// project only, with no company filter. When the cboxShowCompletedProjects setting is
        /// false, records whose status is "Closed" are left out before sortRecs groups the rest.
        /// </summary>
        internal static List<Assignment> GetAssignments(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                bool includeCompletedProjectAssignments = Properties.Settings.Default.cboxShowCompletedProjects;
                IQueryable<Assignment> query;
                if (ProjectID == -1)
                    query = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID);
                else
                    query = db.Assignment.Where(r => r.ProjectID == ProjectID);
                if (!includeCompletedProjectAssignments)
                    query = query.Where(r => r.Status != "Closed");

                // sortRecs runs inside the using block because its ordering reads Project and
                // Department on each record.
                return sortRecs(query.ToList());
            }
        }

        /// <summary>
        /// Loads the same scope as GetAssignments, but always keeps Closed records and skips
        /// sortRecs. It orders by the name of the assigning user, then by status text.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsAssignedBy(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                // OrderBy computes each key once per record, so this issues one extra User query
                // per loaded record. An assigner ID with no matching user yields an empty name and
                // sorts first.
                return recs.OrderBy(r => db.User.Where(u => u.ID == r.AssignedByID).Select(u => u.Name).FirstOrDefault() ?? string.Empty).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Orders by deadline, then status. Records whose Deadline is null (for example after
        /// clearDeadlines) sort before any dated record.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsByDateTime(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => r.Deadline).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Same as GetOrderAssignmentsAssignedBy but keyed on the assignee name, again with one
        /// User lookup per record; a missing user sorts first as an empty name.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsAssignedTo(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => db.User.Where(u => u.ID == r.AssignedToID).Select(u => u.Name).FirstOrDefault() ?? string.Empty).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Keyed on the controller's name with one User lookup per record; a missing controller
        /// sorts first as an empty name.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsControllerId(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => db.User.Where(u => u.ID == r.ControllerID).Select(u => u.Name).FirstOrDefault() ?? string.Empty).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Records without a Department are given an empty name, so they come before every named
        /// department.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsByDepartment(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => r.Department != null ? r.Department.Name : string.Empty).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Orders alphabetically by WorkName, then by status text.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsByWork(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => r.WorkName).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Reads Project.Name through the navigation property, so the records must still be
        /// attached to the open context.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsByProject(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => r.Project.Name).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Sorts by the natural order of the Priority value, then by status text.
        /// </summary>
        internal static List<Assignment> GetOrderAssignmentsByPriority(int ProjectID)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Assignment> recs;
                if (ProjectID == -1)
                    recs = db.Assignment.Where(r => r.Project.CompanyID == csAppConfig.CompanyID).ToList();
                else
                    recs = db.Assignment.Where(r => r.ProjectID == ProjectID).ToList();

                return recs.OrderBy(r => r.Priority).ThenBy(r => r.Status).ToList();
            }
        }

        /// <summary>
        /// Builds the display order in fixed status groups: In Progress, Pending, Employee
        /// Completed, Controller Approved, Demand, then Closed. A record whose status is none of
        /// these six strings (or is null) is not copied into the result. For example, statuses
        /// Closed, Pending and "Other" come back as Pending, Closed.
        /// </summary>
        private static List<Assignment> sortRecs(List<Assignment> recs)
        {
            List<Assignment> result = new List<Assignment>();
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "In Progress").ToList()));
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "Pending").ToList()));
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "Employee Completed").ToList()));
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "Controller Approved").ToList()));
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "Demand").ToList()));
            result.AddRange(subSortRecs(recs.Where(r => r.Status == "Closed").ToList()));
            return result;
        }

        /// <summary>
        /// Within one status group the effective order is project name, department name, priority
        /// and then work name. The status key is the same for every record in a group.
        /// </summary>
        private static List<Assignment> subSortRecs(List<Assignment> recs)
        {
            // Reads Project and Department through navigation properties, so the records must
            // still be attached to a live context. A record with no Department sorts first.
            return recs.OrderBy(r => r.Project.Name).ThenBy(r => r.Status).ThenBy(r => r.Department?.Name).ThenBy(r => r.Priority)
                .ThenBy(r => r.WorkName).ToList();
        }

        /// <summary>
        /// Applies edited values to stored records one at a time and returns three values: how many
        /// were skipped as duplicates, a text listing of those skips, and how many were processed.
        /// Any exception turns the whole result into (-1, "", -1). Each record is saved on its own,
        /// so records saved before the exception stay saved.
        /// </summary>
        internal static (int BadProcessedRecs, string BadConcatenatedProcesses, int ProcessedRecsCount) updateRecs(List<csAssignment> updateData)
        {
            try
            {
                string duplicateAssignments = "";
                int duplicateAssignmentsCount = 0;
                int processedRecordCount = 0;
                using (var db = new scheduleClientEntities())
                {
                    foreach(csAssignment assignment in updateData)
                    {
                        Assignment originalRec      = db.Assignment.Where(r => r.ID == assignment.ID).FirstOrDefault();
                        // This lookup can find the edited record itself when the key is unchanged;
                        // its assignee then equals the stored one and the record is not skipped.
                        // Example: record 7 belongs to user 3 and is reassigned to user 5. If user
                        // 5 already holds record 9 with the same project, work ID and work name,
                        // then 5 differs from 3 and record 7 is skipped.
                        Assignment duplicateAssignment = db.Assignment.Where(r => r.AssignedToID == assignment.AssignedToID && r.ProjectID == assignment.ProjectID
                            && r.WorkID == assignment.WorkID && r.WorkName == assignment.WorkName).FirstOrDefault();

                        //Duplicate assignment found, skip processing this record
                        if (duplicateAssignment != null && originalRec != null && duplicateAssignment.AssignedToID != originalRec.AssignedToID)
                        {
                            duplicateAssignmentsCount++;
                            // Each skipped record adds a block with the stored project name, the
                            // work name and the current holder's name, followed by a dashed
                            // separator line.
                            duplicateAssignments += "Project: " + originalRec.Project.Name + "\nWork: " + assignment.WorkName + "\n" +
                                "Already Assigned To: " + duplicateAssignment.User.Name + "\n---------------------------------------\n";
                            continue;
                        }

                        // The count also includes inputs whose record no longer exists, because it
                        // is incremented before the null check.
                        processedRecordCount++;
                        // A missing record is only reported through csLogHandler.msb; nothing is
                        // written for it and the loop moves on.
                        if (originalRec == null)
                            csLogHandler.msb("FAILED TO FIND ASSIGNMENT WITH RECORD ID " + assignment.ID.ToString() + "! IT MIGHT BE DELETED FROM THE DATABASE!", false);
                        else
                        {
                            originalRec.AssignedToID = assignment.AssignedToID;
                            originalRec.ControllerID = assignment.ControllerID;
                            originalRec.DepartmentID = assignment.DepartmentID;
                            originalRec.Priority     = assignment.Priority;
                            // WorkID is copied only together with a changed WorkName. If only the
                            // work ID differs, the stored ID is kept.
                            if(originalRec.WorkName != assignment.WorkName)
                            {
                                originalRec.WorkName = assignment.WorkName;
                                originalRec.WorkID = assignment.WorkID;
                            }
                            // Copied as-is, so a null deadline in the input clears the stored one.
                            originalRec.Deadline = assignment.Deadline;
                            // The matching timestamp is set to now only when the saved status
                            // differs from the stored one; the status is copied after the checks.
                            switch (assignment.Status)
                            {
                                // Pending, Demand and any other status set no timestamp. Moving a
                                // record back to an earlier status does not clear timestamps that
                                // were already set.
                                case "In Progress":
                                    if (originalRec.Status != assignment.Status)
                                        originalRec.ProgressStartDate = DateTime.Now;
                                    break;
                                case "Employee Completed":
                                    if (originalRec.Status != assignment.Status)
                                        originalRec.EmployeeCompleteDate = DateTime.Now;
                                    break;
                                case "Controller Approved":
                                    if (originalRec.Status != assignment.Status)
                                        originalRec.ControllerApproveDate = DateTime.Now;
                                    break;
                                case "Closed":
                                    if (originalRec.Status != assignment.Status)
                                        originalRec.CloseDate = DateTime.Now;
                                    break;
                            }
                            originalRec.Status   = assignment.Status;
                            // Saving inside the loop commits each record before the next one is
                            // read. A -1 result therefore does not mean that nothing was written.
                            db.SaveChanges();
                        }
                    }
                    return (duplicateAssignmentsCount, duplicateAssignments, processedRecordCount);
                }
            }
            catch
            {
                // Every exception, including database errors during SaveChanges, is reported only
                // through this sentinel tuple.
                return (-1, "", -1);
            }
        }

        /// <summary>
        /// Removes the messages that point at the given assignments first and saves them, then
        /// removes the assignments and saves again. The two saves run as separate calls, so if the
        /// second one fails the messages are already gone. IDs that are not found are ignored, and
        /// an empty list removes nothing.
        /// </summary>
        internal static void deleteRecords(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                db.AssignmentMessage.RemoveRange(db.AssignmentMessage.Where(r => recIds.Contains(r.AssignmentID)).ToList());
                db.SaveChanges();
                db.Assignment.RemoveRange(db.Assignment.Where(r => recIds.Contains(r.ID)).ToList());
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Sets Deadline to null on every listed record that exists, then saves once; unknown IDs
        /// are skipped.
        /// </summary>
        internal static void clearDeadlines(List<int> recIds)
        {
            using (var db = new scheduleClientEntities())
            {
                foreach (Assignment rec in db.Assignment.Where(r => recIds.Contains(r.ID)).ToList())
                    rec.Deadline = null;
                db.SaveChanges();
            }
        }

        /// <summary>
        /// Returns three views for one user. The first holds the user's own work, leaving out
        /// Closed and Demand records. The second holds records the user controls and the third
        /// holds records the user assigned; both of those keep every status. Each list is grouped
        /// by sortRecs and then mapped while the context is open.
        /// </summary>
        internal static (List<csAssignment> myAssignments, 
            List<csAssignment> myControlRequests, 
            List<csAssignment> myAssignedAssignments) 
            getUserAssignments(int userId)
        {
            using (var db = new scheduleClientEntities())
            {
                List<csAssignment> myAssignments = transformToObjects(sortRecs(db.Assignment.Where(r => r.AssignedToID == userId && r.Status != "Closed" && r.Status != "Demand").ToList()), db);
                List<csAssignment> myControlRequests = transformToObjects(sortRecs(db.Assignment.Where(r => r.ControllerID == userId).ToList()), db);
                List<csAssignment> myAssignedAssignments = transformToObjects(sortRecs(db.Assignment.Where(r => r.AssignedByID == userId).ToList()), db);
                return (myAssignments, myControlRequests, myAssignedAssignments);
            }
        }

        /// <summary>
        /// Same first two lists as getUserAssignments, without the assigned-by list.
        /// </summary>
        internal static (List<csAssignment> myAssignments, List<csAssignment> myControlRequests)
            getUserWorkAndControlAssignments(int userId)
        {
            using (var db = new scheduleClientEntities())
            {
                List<csAssignment> myAssignments = transformToObjects(sortRecs(db.Assignment.Where(r => r.AssignedToID == userId && r.Status != "Closed" && r.Status != "Demand").ToList()), db);
                List<csAssignment> myControlRequests = transformToObjects(sortRecs(db.Assignment.Where(r => r.ControllerID == userId).ToList()), db);
                return (myAssignments, myControlRequests);
            }
        }

        /// <summary>
        /// The first list covers the whole configured company with Closed and Demand records
        /// removed. The control and assigned lists use the user ID stored in the application
        /// settings and are not filtered by company.
        /// </summary>
        internal static
            (List<csAssignment> allWorkAssignments,
            List<csAssignment> myControlRequests,
            List<csAssignment> myAssignedAssignments) 
            getAllAssignments()
        {
            using (var db = new scheduleClientEntities())
            {
                List<csAssignment> allWorkAssignments = transformToObjects(sortRecs(db.Assignment.Where(r => r.Status != "Closed" && r.Status != "Demand" && r.Project.CompanyID == csAppConfig.CompanyID).ToList()), db);
                List<csAssignment> myControlRequests = transformToObjects(sortRecs(db.Assignment.Where(r => r.ControllerID == Properties.Settings.Default.userId).ToList()), db);
                List<csAssignment> myAssignedAssignments = transformToObjects(sortRecs(db.Assignment.Where(r => r.AssignedByID == Properties.Settings.Default.userId).ToList()), db);
                return (allWorkAssignments, myControlRequests, myAssignedAssignments);
            }
        }

        /// <summary>
        /// Turns records into csAssignment objects, adding the highest AssignmentMessage ID per
        /// record or -1 when it has none. AssignedToName and ControllerName become empty strings
        /// when the linked user is missing. The assigner, project and department names are read
        /// directly from their navigation properties.
        /// </summary>
        private static List<csAssignment> transformToObjects(List<Assignment> recList, scheduleClientEntities db)
        {
            List<int> assignmentIDs = recList.Select(m => m.ID).ToList();
            // One query fetches the messages for every listed record at once instead of one query
            // per assignment.
            List<AssignmentMessage> ams = db.AssignmentMessage.Where(r => assignmentIDs.Contains(r.AssignmentID)).ToList();
            Dictionary<int, int> lastMsgIDs = new Dictionary<int, int>();
            foreach(Assignment assignment in recList)
            {
                // Example: assignment 4 with messages 12 and 15 maps to 15; an assignment with no
                // messages maps to -1. Each pass filters the whole in-memory message list.
                List<AssignmentMessage> sortedAms = ams.Where(r => r.AssignmentID == assignment.ID).ToList();
                if (sortedAms.Count == 0)
                    lastMsgIDs.Add(assignment.ID, -1);
                else
                    lastMsgIDs.Add(assignment.ID, sortedAms.OrderByDescending(r => r.ID).FirstOrDefault().ID);
            }

            // The input order is kept, so callers that want grouped output sort before calling
            // this.
            return recList.Select(r => new csAssignment
            {
                ID = r.ID,
                AssignedToID = r.AssignedToID,
                ControllerID = r.ControllerID,
                ProjectID = r.ProjectID,
                WorkID = r.WorkID,
                DepartmentID = r.DepartmentID,
                Priority = r.Priority,
                AssignedByName = r.User2.Name,
                AssignedToName = r.User == null ? "" : r.User.Name,
                ControllerName = r.User1 == null ? "" : r.User1.Name,
                ProjectName = r.Project.Name,
                DepartmentName = r.Department.Name,
                WorkName = r.WorkName,
                Status = r.Status,
                Deadline = r.Deadline,
                LastMessageID = lastMsgIDs[r.ID],
            }).ToList();
        }

        /// <summary>
        /// Result order is whatever the database returns; IDs with no stored record simply produce
        /// no entry.
        /// </summary>
        internal static List<csAssignment> GetObjects(List<int> recIDs)
        {
            using (var db = new scheduleClientEntities())
            {
                return transformToObjects(db.Assignment.Where(r => recIDs.Contains(r.ID)).ToList(), db);
            }
        }

        /// <summary>
        /// Unlike updateRecs, the timestamp is overwritten on every call, even when the status is
        /// unchanged. Only Employee Completed and Controller Approved get a timestamp here; any
        /// other status changes just the Status column.
        /// </summary>
        internal static void setStatus(int recId, string status)
        {
            using (var db = new scheduleClientEntities())
            {
                Assignment assignment = db.Assignment.Where(r => r.ID == recId).FirstOrDefault();
                assignment.Status = status;
                switch (status)
                {
                    case "Employee Completed":
                        assignment.EmployeeCompleteDate = DateTime.Now;
                        break;
                    case "Controller Approved":
                        assignment.ControllerApproveDate = DateTime.Now;
                        break;
                }
                db.SaveChanges();
            }
        }
    }
}
