/*
 * Maintains links between schedule projects and yachts. Projects come from the schedule database
 * and yachts from a separate analytics database. Each link row ties a project's SchedulerID to a
 * yacht ID stored in WeightID. UpsertLink and RemoveLink treat SchedulerID as the key of a link,
 * creating, updating or deleting the rows for one project. GetCompanyLinks returns only links
 * whose project belongs to the configured company.
 */
using BraraVel;
using BraraVel.Logic;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    internal class repoProjectLink
    {
        internal static List<Project> GetCompanyProjects()
        {
            using (var sce = new scheduleClientEntities())
            {
                // AsNoTracking skips change tracking, since the list is only read.
                return sce.Project
                          .AsNoTracking()
                          .Where(p => p.CompanyID == csAppConfig.CompanyID)
                          .OrderBy(p => p.Name)
                          .ToList();
            }
        }

        internal static List<Yacht> GetCompanyYachts()
        {
            try
            {
                using (var analytics = new analyticsEntities())
                {
                    // Only ID and Name are queried; the second Select runs in memory after ToList
                    // and turns each anonymous row into a Yacht.
                    return analytics.Yacht
                                  .AsNoTracking()
                                  .Select(y => new { Id = y.ID, Name = y.Name })
                                  .OrderBy(y => y.Name)
                                  .ToList()
                                  .Select(r => new Yacht { ID = r.Id, Name = r.Name })
                                  .ToList();
                }
            }
            catch
            {
                // Any failure reading the analytics database yields an empty list instead of an
                // exception, so a caller cannot tell a failure from having no yachts.
                return new List<Yacht>();
            }
        }

        internal static ProjectLink GetLinkForProject(int schedulerProjectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Null when the project has no link.
                return sce.ProjectLink
                          .FirstOrDefault(pl => pl.SchedulerID == schedulerProjectId);
            }
        }

        internal static List<ProjectLink> GetCompanyLinks()
        {
            using (var sce = new scheduleClientEntities())
            {
                // Left as a query rather than a list, so it is combined into the link query below
                // and sent to the database as one statement.
                var companyProjectIds = sce.Project
                                           .Where(p => p.CompanyID == csAppConfig.CompanyID)
                                           .Select(p => p.ID);

                return sce.ProjectLink
                          .AsNoTracking()
                          .Where(pl => pl.SchedulerID != null && companyProjectIds.Contains((int)pl.SchedulerID))
                          .ToList();
            }
        }

        internal static ProjectLink UpsertLink(int schedulerProjectId, int yachtId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Looks up by project only; if several rows share the SchedulerID, only the first
                // one is updated.
                var existing = sce.ProjectLink
                                  .FirstOrDefault(pl => pl.SchedulerID == schedulerProjectId);

                if (existing == null)
                {
                    existing = new ProjectLink
                    {
                        SchedulerID = schedulerProjectId,
                        WeightID = yachtId
                    };
                    sce.ProjectLink.Add(existing);
                }
                else
                {
                    existing.WeightID = yachtId;
                }

                // One save covers both the insert path and the update path.
                sce.SaveChanges();
                return existing;
            }
        }

        internal static void RemoveLink(int schedulerProjectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                var existing = sce.ProjectLink
                                  .Where(pl => pl.SchedulerID == schedulerProjectId)
                                  .ToList();
                // With no matching link there is nothing to delete, so the save is skipped.
                if (existing.Count == 0)
                {
                    return;
                }

                // Unlike UpsertLink, this removes every row for the project, not just the first.
                sce.ProjectLink.RemoveRange(existing);
                sce.SaveChanges();
            }
        }
    }
}
