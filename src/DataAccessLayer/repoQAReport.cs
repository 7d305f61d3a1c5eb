/*
 * Stores QA reports for projects: a company's subjects, each subject's item types, reports made
 * against a subject, and the per-item-type entries of each report. A report is created with
 * createReport, and its returned ID is then passed with the item states to createReportItems. The
 * delete methods remove dependent rows first, saving in between: report items before item types
 * and reports, and those before subjects. Read methods copy rows into csQAReport, csQAReportItem
 * and csQAItemType objects, filling in names from related records.
 */
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    class repoQAReport
    {
        internal static bool DeleteIfUserMatches(int reportId)
        {
            // The user ID stored in the application settings decides whether the report may be
            // deleted.
            var user = BraraVel.Properties.Settings.Default.userId;

            using (var sce = new scheduleClientEntities())
            {
                var reportRec = sce.QAReport.Where(r => r.ID == reportId).FirstOrDefault();

                // A missing report and a report created by another user both return false and
                // change nothing.
                if(reportRec != null && user== reportRec.UserID)
                {
                    // Items are removed and saved before the report, so no item is left pointing
                    // at a deleted report.
                    sce.QAReportItem.RemoveRange(sce.QAReportItem.Where(r=> r.QAReportID == reportRec.ID));
                    sce.SaveChanges();
                    sce.QAReport.Remove(reportRec);
                    sce.SaveChanges();
                    return true;
                }
                return false;
            }
        }

        internal static List<BraraVel.Logic.Objects.csQAReport> getReportsOfProject(int projectId)
        {
            using(var sce = new scheduleClientEntities())
            {
                // Sorted by report date, oldest first; not filtered by company.
                var dbrecords = sce.QAReport.Where(r=> r.ProjectID== projectId).OrderBy(r => r.Date).ToList();
                var list = new List<BraraVel.Logic.Objects.csQAReport>();
                foreach (var rec in dbrecords)
                {
                    // Project, work, subject and user names come from related records, read while
                    // the context is still open.
                    list.Add(new BraraVel.Logic.Objects.csQAReport()
                    {
                        projectName = rec.Project.Name,
                        workName = rec.Work.Name,
                        subjectName = rec.QASubject.Name,
                        userName = rec.User.Name,
                        datetime = rec.Date,
                        Id = rec.ID
                       
                    });
                }
                return list;
            }
        }

        internal static void createSubject(string name)
        {
            using (var sce = new scheduleClientEntities())
            {
                // The subject is stored under the configured company; nothing here rejects a
                // duplicate name.
                sce.QASubject.Add(new QASubject() { Name = name, CompanyID = csAppConfig.CompanyID });
                sce.SaveChanges();
            }
        }

        internal static QASubject getSubjectByName(string name)
        {
            using (var sce = new scheduleClientEntities())
            {
                // If two subjects of the company share a name, the first one found is returned.
                return sce.QASubject.Where(r => r.Name == name && r.CompanyID == csAppConfig.CompanyID).FirstOrDefault();
            }
        }

        internal static List<QASubject> getSubjects()
        {
            using (var sce = new scheduleClientEntities())
            {
                return sce.QASubject.Where(r => r.CompanyID == csAppConfig.CompanyID).OrderBy(r=> r.Name).ToList();
            }
        }

        internal static List<BraraVel.Logic.Objects.csQAReportItem> getReportItems(int reportId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Ordering by the bool puts unchecked items (false) before checked ones.
                var dbrecords = sce.QAReportItem.Where(r => r.QAReportID == reportId).OrderBy(r => r.IsControlled).ToList();
                var list = new List<BraraVel.Logic.Objects.csQAReportItem>();
                foreach (var rec in dbrecords)
                {
                    // Only the type name, checked flag and note are copied; the item's own ID is
                    // not.
                    list.Add(new csQAReportItem()
                    {
                        itemName = rec.QAReportItemType.Name,
                        isControlled = rec.IsControlled,
                        Note= rec.Note
                    });
                }
                return list;
            }
        }

        internal static List<BraraVel.Logic.Objects.csQAItemType> getSubjectItemTypes(int subjectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                var dbrecords = sce.QAReportItemType.Where(r=> r.SubjectID == subjectId).OrderBy(r => r.Name).ToList();
                var list = new List<BraraVel.Logic.Objects.csQAItemType>();
                foreach(var rec in dbrecords)
                {
                    list.Add(new BraraVel.Logic.Objects.csQAItemType() { name = rec.Name , Id = rec.ID});
                }
                return list;
            }
        }

        internal static void deleteSubjects(List<int> subjectIds)
        {
            using (var sce = new scheduleClientEntities())
            {
                // For each subject, the report items of each of its item types are deleted and
                // saved. The item types are then marked for removal and written by the save after
                // the reports.
                foreach(var subjectId in subjectIds)
                {
                    var itemTypes = sce.QAReportItemType.Where(r => r.SubjectID == subjectId).ToList();
                    foreach (var itemType in itemTypes)
                    {
                        var itemsToDelete = sce.QAReportItem.Where(r => r.QAReportItemTypeID == itemType.ID).ToList();
                        sce.QAReportItem.RemoveRange(itemsToDelete);
                        sce.SaveChanges();
                    }
                    sce.QAReportItemType.RemoveRange(itemTypes);
                }

                // Reports using any of the subjects go next, then the subjects themselves, with
                // each step saved before the next.
                var reports = sce.QAReport.Where(r => subjectIds.Contains(r.QASubjectID)).ToList();
                sce.QAReport.RemoveRange(reports);
                sce.SaveChanges();
                var subjects = sce.QASubject.Where(r => subjectIds.Contains(r.ID)).ToList();
                sce.QASubject.RemoveRange(subjects);
                sce.SaveChanges();
            }
        }

        internal static void createItemType(string name, int subjectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                sce.QAReportItemType.Add(new QAReportItemType() { Name = name, SubjectID = subjectId});
                sce.SaveChanges();
            }
        }

        internal static void deleteItems(List<int> itemIds)
        {
            using (var sce = new scheduleClientEntities())
            {
                foreach(var itemId in itemIds)
                {
                    // Each ID is matched against the item type column, so these are item type IDs:
                    // their report items are deleted first, then the types.
                    var items= sce.QAReportItem.Where(r => r.QAReportItemTypeID == itemId).ToList();
                    sce.QAReportItem.RemoveRange(items);
                    sce.SaveChanges();
                }
                var itemTypes = sce.QAReportItemType.Where(r => itemIds.Contains(r.ID)).ToList();
                sce.QAReportItemType.RemoveRange(itemTypes);
                sce.SaveChanges();
            }
        }

        internal static QAReportItemType getItemType(string name, int subjectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Both subject and name must match; returns the first match or null.
                return sce.QAReportItemType.Where(r => r.SubjectID == subjectId & r.Name == name).FirstOrDefault();
            }
        }

        internal static int createReport(int projectId, int subjectId, int workId, int userId, DateTime dateTime)
        {
            using (var sce = new scheduleClientEntities())
            {
                var rec = new QAReport() { ProjectID = projectId, QASubjectID = subjectId, WorkID = workId, UserID = userId, Date = dateTime };
                // Add returns the tracked entity, whose ID is filled in when SaveChanges writes
                // it.
                rec = sce.QAReport.Add(rec);
                sce.SaveChanges();
                return rec.ID;
            }
        }

        internal static void createReportItems(int reportId, Dictionary<int, (bool isControlled, string Note)> itemTypeIdsStates)
        {
            using (var sce = new scheduleClientEntities())
            {
                var list = new List<QAReportItem>();
                // One row is added per dictionary entry: the key is the item type ID and the value
                // gives the checked flag and note. For example, {5: (true, "ok")} becomes a row
                // with QAReportItemTypeID 5, IsControlled true and Note "ok". An empty dictionary
                // adds nothing.
                foreach (var item in itemTypeIdsStates)
                {
                    list.Add(new QAReportItem() { QAReportID= reportId, QAReportItemTypeID = item.Key, IsControlled = item.Value.isControlled, Note = item.Value.Note });
                }
                sce.QAReportItem.AddRange(list);
                sce.SaveChanges();
            }
        }
    }
}
