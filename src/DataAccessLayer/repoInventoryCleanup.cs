using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    /// <summary>
    /// Cleanup of no-longer-used equipment in a mobile client database for one company,
    /// narrowed to a set of projects that are kept.
    ///
    /// Data model (mobile DB = scheduleClientEntities):
    ///   Project → ProjectEquipment (= the schedule) → EquipmentLink → Weight
    ///   Equipment (the master inventory) → EquipmentSubCategory → EquipmentSystem
    ///
    /// The cleanup is split into two steps: BuildPlan only COUNTS what an action would
    /// remove (no rows are deleted), Execute then deletes the exact same rows.
    ///
    /// Steps:
    ///   - delete ProjectEquipment rows (and their EquipmentLink weight links) that
    ///     belong to projects NOT kept
    ///   - optionally delete Equipment entries no longer referenced by any surviving
    ///     schedule row, then optionally prune categories and systems left empty
    /// </summary>
    internal class repoInventoryCleanup
    {
        // Keep chunks well under SQL Server's 2100-parameter limit.
        private const int SqlChunk = 500;
        // Raised above the 30 s default command timeout for calculation and execution.
        private const int CmdTimeoutSeconds = 600;

        /// <summary>
        /// Makes names comparable by dropping spaces, hyphens and underscores and upper-casing: "
        /// ab-c_d " becomes "ABCD". Null and empty both give an empty string.
        /// </summary>
        internal static string NormalizeName(string name)
        {
            if (string.IsNullOrEmpty(name)) return string.Empty;
            return name.Trim().Replace(" ", "").Replace("-", "").Replace("_", "").ToUpperInvariant();
        }

        /// <summary>Projects of the current company with the number of schedule (plan) rows they have.</summary>
        internal static List<Tuple<int, string, int>> GetProjectsWithInventoryCount()
        {
            using (var db = new scheduleClientEntities())
            {
                var projects = db.Project.Where(p => p.CompanyID == csAppConfig.CompanyID)
                                         .Select(p => new { p.ID, p.Name })
                                         .ToList();
                var projectIds = projects.Select(p => p.ID).ToList();
                // Counted in one grouped query; projects without schedule rows are missing from
                // the dictionary and get 0 below.
                var counts = db.ProjectEquipment
                               .Where(pe => projectIds.Contains(pe.ProjectID))
                               .GroupBy(pe => pe.ProjectID)
                               .Select(g => new { ProjectID = g.Key, Cnt = g.Count() })
                               .ToDictionary(x => x.ProjectID, x => x.Cnt);
                return projects.Select(p => Tuple.Create(p.ID, p.Name ?? "", counts.ContainsKey(p.ID) ? counts[p.ID] : 0))
                               .OrderBy(t => t.Item2, StringComparer.CurrentCultureIgnoreCase)
                               .ToList();
            }
        }

        /// <summary>
        /// Determines what the cleanup would delete — READ ONLY, no row is removed, no
        /// transaction is opened. The result holds the affected projects and their
        /// positions, equipment usage links, orphan equipment and empty categories/systems.
        /// </summary>
        internal static csInventoryCleanupPlan BuildPlan(IEnumerable<int> keepProjectIds, bool deleteUnusedEquipment, bool deleteEmptyCategories)
        {
            var plan = new csInventoryCleanupPlan();
            var keep = new HashSet<int>(keepProjectIds ?? Enumerable.Empty<int>());

            using (var db = new scheduleClientEntities())
            {
                db.Database.CommandTimeout = CmdTimeoutSeconds;

                // Only touch projects of the current company.
                var company = db.Project.Where(p => p.CompanyID == csAppConfig.CompanyID)
                                        .Select(p => new { p.ID, p.Name })
                                        .ToList();
                var companyProjectIds = new HashSet<int>(company.Select(p => p.ID));
                // Kept ids that are not company projects are dropped here, so the plan only
                // reports real keeps.
                plan.KeepProjectIds = company.Where(p => keep.Contains(p.ID)).Select(p => p.ID).ToList();
                plan.KeepProjectNames = company.Where(p => keep.Contains(p.ID)).Select(p => p.Name ?? "").OrderBy(n => n).ToList();

                // ProjectEquipment rows that would be removed per project: those whose
                // project is NOT kept.
                var peAttached = db.ProjectEquipment
                                   .Where(pe => companyProjectIds.Contains(pe.ProjectID))
                                   .Select(pe => new { pe.ID, pe.ProjectID, pe.EquipmentID })
                                   .ToList();
                // With a null or empty keep list every schedule row of the company is doomed.
                var peToRemove = peAttached.Where(pe => !keep.Contains(pe.ProjectID)).ToList();
                plan.ProjectEquipmentIds = peToRemove.Select(pe => pe.ID).ToList();
                var projectNameById = company.ToDictionary(p => p.ID, p => p.Name ?? ("#" + p.ID));
                plan.AffectedProjects = peToRemove.GroupBy(pe => pe.ProjectID)
                                                  .Select(g => new System.Collections.Generic.KeyValuePair<string, int>(
                                                      projectNameById.ContainsKey(g.Key) ? projectNameById[g.Key] : ("#" + g.Key), g.Count()))
                                                  .ToList();

                // Removal is decided by project alone; a row of a kept project stays even if its
                // equipment is deleted later in the plan, and a project id outside the company is
                // never kept.
                var peIdSet = new HashSet<int>(plan.ProjectEquipmentIds);

                // EquipmentLink rows attached to the doomed ProjectEquipment rows.
                var links = db.EquipmentLink
                              .Select(el => new { el.ID, el.SchedulerID, el.WeightID })
                              .ToList()
                              .Where(el => el.SchedulerID.HasValue && peIdSet.Contains(el.SchedulerID.Value))
                              .ToList();
                plan.EquipmentLinkIds = links.Select(el => el.ID).ToList();
                // These weights are only recorded for reporting; no Weight row is deleted, only
                // the EquipmentLink rows that point at them.
                plan.UnlinkedWeightIds = links.Where(el => el.WeightID.HasValue).Select(el => el.WeightID.Value).Distinct().ToList();

                // Without the equipment step, the category step is skipped as well, whatever
                // deleteEmptyCategories says.
                if (!deleteUnusedEquipment) return plan;

                // Equipment still referenced by at least one SURVIVING ProjectEquipment row,
                // regardless of which project it belongs to or which position it fills.
                var stillUsedEquipmentIds = new HashSet<int>(
                    peAttached.Where(pe => !peIdSet.Contains(pe.ID)).Select(pe => pe.EquipmentID));

                // Every Equipment of the current company.
                var equipment = db.Equipment.Where(e => e.CompanyID == csAppConfig.CompanyID)
                                            .Select(e => new { e.ID, e.EquipmentSystemID, e.EquipmentSubCategoryID })
                                            .ToList();

                // Equipment with no schedule row at all is also doomed, not only equipment freed
                // by this cleanup; with an empty keep list and no other schedule rows every
                // company equipment is removed.
                var doomedEquipment = equipment.Where(e => !stillUsedEquipmentIds.Contains(e.ID)).ToList();
                plan.EquipmentIds = doomedEquipment.Select(e => e.ID).ToList();

                if (!deleteEmptyCategories) return plan;

                // After the equipment delete, decide which categories/systems are left empty.
                var doomedEquipmentIds = new HashSet<int>(plan.EquipmentIds);
                var survivingEquipment = equipment.Where(e => !doomedEquipmentIds.Contains(e.ID)).ToList();
                // Equipment without a sub-category keeps none alive, but still keeps its system
                // alive below.
                var survivingSubCatIds = new HashSet<int>(survivingEquipment.Where(e => e.EquipmentSubCategoryID.HasValue).Select(e => e.EquipmentSubCategoryID.Value));
                var survivingSystemIds = new HashSet<int>(survivingEquipment.Select(e => e.EquipmentSystemID));

                var allSubCats = db.EquipmentSubCategory
                                   .Where(sc => sc.EquipmentSystem.CompanyID == csAppConfig.CompanyID)
                                   .Select(sc => new { sc.ID, sc.EquipmentSystemID })
                                   .ToList();
                var subCatsToRemove = allSubCats.Where(sc => !survivingSubCatIds.Contains(sc.ID)).ToList();
                plan.SubCategoryIds = subCatsToRemove.Select(sc => sc.ID).ToList();

                var doomedSubCatIds = new HashSet<int>(plan.SubCategoryIds);
                // A system survives if either surviving equipment or a surviving sub-category
                // points at it; a sub-category alone never keeps itself.
                var systemsKeptBySubCat = new HashSet<int>(
                    allSubCats.Where(sc => !doomedSubCatIds.Contains(sc.ID))
                              .Select(sc => sc.EquipmentSystemID));

                var allSystemIds = db.EquipmentSystem.Where(s => s.CompanyID == csAppConfig.CompanyID).Select(s => s.ID).ToList();
                // Example: system 7 with sub-categories 70 and 71, whose only equipment is doomed:
                // both sub-categories go, so system 7 goes too.
                plan.SystemIds = allSystemIds.Where(id => !survivingSystemIds.Contains(id) && !systemsKeptBySubCat.Contains(id)).ToList();
            }
            return plan;
        }

        /// <summary>
        /// Deletes exactly the rows counted by BuildPlan, in FK order, inside ONE
        /// transaction — so a failure midway can never leave half a cleanup behind.
        /// Returns the number of rows removed per table (informational).
        /// </summary>
        internal static System.Collections.Generic.Dictionary<string, int> Execute(csInventoryCleanupPlan plan)
        {
            if (plan == null) throw new ArgumentNullException("plan");
            var removed = new System.Collections.Generic.Dictionary<string, int>();

            using (var db = new scheduleClientEntities())
            {
                db.Database.CommandTimeout = CmdTimeoutSeconds;
                using (var tx = db.Database.BeginTransaction())
                {
                    try
                    {
                        // Order follows the foreign keys: links before their schedule rows,
                        // schedule rows before equipment, equipment before sub-categories,
                        // sub-categories before systems. Reordering makes the server reject a
                        // delete and the whole transaction roll back.
                        removed["EquipmentLink"] = DeleteByIds(db, "EquipmentLink", "ID", plan.EquipmentLinkIds);
                        removed["ProjectEquipment"] = DeleteByIds(db, "ProjectEquipment", "ID", plan.ProjectEquipmentIds);
                        // Deleted by id only; a schedule row added after BuildPlan that points at
                        // this equipment makes the foreign key check fail and aborts everything.
                        removed["Equipment"] = DeleteByIds(db, "Equipment", "ID", plan.EquipmentIds);
                        removed["EquipmentSubCategory"] = DeleteByIds(db, "EquipmentSubCategory", "ID", plan.SubCategoryIds);
                        removed["EquipmentSystem"] = DeleteByIds(db, "EquipmentSystem", "ID", plan.SystemIds);
                        tx.Commit();
                    }
                    catch
                    {
                        // Rollback may itself fail when the connection is gone; the original
                        // exception is rethrown instead of the rollback error.
                        try { tx.Rollback(); } catch { /* best effort */ }
                        throw;
                    }
                }
            }
            return removed;
        }

        /// <summary>Issues chunked DELETE statements; foreign key checks remain active.</summary>
        private static int DeleteByIds(scheduleClientEntities db, string table, string idColumn, List<int> ids)
        {
            if (ids == null || ids.Count == 0) return 0;
            int total = 0;
            // Example: 1,234 ids give three statements of 500, 500 and 234.
            for (int i = 0; i < ids.Count; i += SqlChunk)
            {
                var chunk = ids.Skip(i).Take(SqlChunk);
                // Ids are integers formatted with the invariant culture, so the IN list never
                // carries group separators and no parameters count against the 2100 limit.
                var csv = string.Join(",", chunk.Select(id => id.ToString(CultureInfo.InvariantCulture)));
                // Table and column names are concatenated into the SQL, so callers must pass only
                // the fixed names used in Execute.
                var sql = "DELETE FROM dbo.[" + table + "] WHERE [" + idColumn + "] IN (" + csv + ")";
                total += db.Database.ExecuteSqlCommand(sql);
            }
            return total;
        }
    }
}
