/*
 * Reads and writes folder rows through Entity Framework, and works out two progress ratios for the
 * work items of one project folder. Every method opens its own scheduleClientEntities context and
 * disposes it before returning, so the methods share no state and each result is handed back after
 * its context is gone. Folder listing, lookup, creation, deletion and renaming are limited to
 * csAppConfig.CompanyID. The progress calculation filters only by project id and folder name.
 * Deletion refuses a folder that still holds work items and reports the reason through an out
 * message.
 */
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.DataAccessLayer
{
    class repoFolder
    {
        /// <summary>
        /// Returns (planned share, done share), both as fractions of the folder's total
        /// EstimatedDuration as of filterDate. The planned share counts completed items fully and
        /// prorates open items over their start-to-end days. The done share counts completed items
        /// fully and open items by their logged hours converted to days. For example, with
        /// estimates 4 (completed) and 6 (halfway through its span, 24 logged hours at 8 hours a
        /// day), planned is (4 + 3) / 10 = 0.7 and done is (4 + 3) / 10 = 0.7. The done share can
        /// pass 1 when logged time exceeds the estimates.
        /// </summary>
        internal static (double, double) GetEngineeringPhaseFromDisciplines(int projectId, string folderName, DateTime filterDate, bool actualMode)
        {
            using (var db = new scheduleClientEntities())
            {
                // Gather all Work items for this specific Project and Folder
                var works = db.Work
                              .Where(w => w.ProjectID == projectId && w.Folder.Name == folderName)
                              .ToList();

                // An empty folder gives (0, 0) before any total is divided.
                if (!works.Any())
                {
                    return (0, 0);
                }

                // Sum total estimated duration for the denominator
                var totalEstimatedDuration = works.Sum(w => w.EstimatedDuration);

                // Items may exist but all be estimated at zero, and this guard keeps both ratios
                // from dividing by zero.
                if (totalEstimatedDuration == 0)
                {
                    return (0, 0);
                }

                double accumulatedEstimatedDuration = 0;
                double actualWorkDone = 0;

                foreach (var w in works)
                {
                    // A completed item counts its full estimate in both sums. The continue skips
                    // its logged hours, so they are not added on top.
                    if (w.Completed)
                    {
                        accumulatedEstimatedDuration += w.EstimatedDuration;
                        actualWorkDone += w.EstimatedDuration;
                        continue;
                    }

                    // Only items with both dates can be prorated. The AddDays(1) test below treats
                    // the start day as already begun, so an item that starts on filterDate counts
                    // as started.
                    if (w.StartDate.HasValue && w.EndDate.HasValue)
                    {
                        // Incomplete
                        if (filterDate.AddDays(1) > w.StartDate.Value)
                        {
                            // Reaching the end date counts the full estimate, even though the item
                            // is not marked completed.
                            if (filterDate >= w.EndDate.Value)
                            {
                                // Progress = 1.0
                                accumulatedEstimatedDuration += w.EstimatedDuration;
                            }
                            else
                            {
                                // Proportion of the planned span elapsed by filterDate
                                double totalDays = (w.EndDate.Value.AddDays(1) - w.StartDate.Value).TotalDays;
                                // Both spans add one day, so the start and end days count
                                // inclusively. With start on day 0, end on day 9 and filterDate on
                                // day 4, the result is 5 / 10 = 0.5 of the estimate.
                                double elapsedDays = (filterDate.AddDays(1) - w.StartDate.Value).TotalDays;

                                accumulatedEstimatedDuration += w.EstimatedDuration * (elapsedDays / totalDays);
                            }
                        }
                        // else: Not started by the filterDate -> contributes 0
                    }
                    // else: No start date or end date -> contributes 0 to accumulation
                    double currentTaskAffordHours = db.WorkAfford
                            .Where(a => a.WorkID == w.ID && a.Date <= filterDate && (a.Status == null || !a.Status.Contains("Rejected")))
                            .Sum(a => (double?)a.Hours) ?? 0;
                    // Logged hours up to filterDate, rejected ones left out, are turned into days so
                    // they share a unit with EstimatedDuration. For example, 16 hours at 8 hours per
                    // day is 2 days.
                    actualWorkDone += currentTaskAffordHours / csAppConfig.WorkHoursPerDay;
                }

                // Both ratios use the same denominator, so the caller can compare them directly.
                double estimatedDurationProportion = accumulatedEstimatedDuration / totalEstimatedDuration;
                double actualWorkDoneProportion = actualWorkDone / totalEstimatedDuration;
                return (estimatedDurationProportion, actualWorkDoneProportion);
            }
        }
                /// <summary>
                /// Lists all folders of the configured company, sorted by name.
                /// </summary>
                internal static List<Folder> getAllRecords()
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                return db.Folder.Where(r => r.CompanyID == csAppConfig.CompanyID).OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// Returns null when the id does not exist or belongs to another company.
        /// </summary>
        internal static Folder getFolderRecordById(int id)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                return db.Folder.Where(r => r.CompanyID == csAppConfig.CompanyID && r.ID == id).FirstOrDefault();
            }
        }

        /// <summary>
        /// Any exception, including one from the save, becomes false. True means at least one row
        /// was written.
        /// </summary>
        internal static bool folderCreate(string folderName)
        {
            try
            {
                using (scheduleClientEntities db = new scheduleClientEntities())
                {
                    Folder newFolder = new Folder()
                    {
                        Name = folderName,
                        CompanyID = csAppConfig.CompanyID
                    };

                    db.Folder.Add(newFolder);
                    return db.SaveChanges() > 0;
                }
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Include loads the folder's Work collection together with the folder, so the count below
        /// reflects the stored work rows. The message stays empty on success and holds the text to
        /// show when the delete is refused.
        /// </summary>
        internal static bool deleteFolderIfEmpty(int folderID, out string message)
        {
            message = "";
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                Folder folder = db.Folder
            .Include("Work")
            .FirstOrDefault(f => f.ID == folderID && f.CompanyID == csAppConfig.CompanyID);



                if (folder == null)
                {
                    message = "Folder not found.";
                    return false;
                }


                //// Check for associated work records
                if (folder.Work != null && folder.Work.Count > 0)
                {
                    message = "This folder contains work items. Please delete them first.";
                    return false;
                }

                // Safe to delete
                db.Folder.Remove(folder);
                db.SaveChanges();
                return true;
            }
        }

        /// <summary>
        /// Renames the folder only; its work items keep their names. An unknown or foreign-company
        /// id is ignored silently.
        /// </summary>
        internal static void updateRecord(Folder folder)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                var existingFolder = db.Folder.Where(r => r.ID == folder.ID && r.CompanyID == csAppConfig.CompanyID).FirstOrDefault();
                if (existingFolder == null)
                {
                    return;
                }
                existingFolder.Name = folder.Name;
                db.SaveChanges();
            }
        }
    }
}
