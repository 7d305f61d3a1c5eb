/*
 * Reads the configured company's projects from the schedule database. Each method opens its own
 * context and filters on csAppConfig.CompanyID. Lists come back sorted by name, while
 * getProjectByProjectId returns only the name.
 */
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Linq;
using BraraVel.Logic;

namespace BraraVel.DataAccessLayer
{
    class repoProject
    {
        internal static List<Project> getAllRecords()
        {
            using (var sce = new scheduleClientEntities())
            {
                // ToList runs the query before the context is disposed, so the caller gets a plain
                // list.
                return sce.Project.Where(r => r.CompanyID == csAppConfig.CompanyID)
                                  .OrderBy(r => r.Name)
                                  .ToList();
            }
        }

        internal static string getProjectByProjectId(int projectId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // The ID match selects at most one row; the company check makes a project of
                // another company read as not found.
                Project projectRec = sce.Project.Where(r => r.CompanyID == csAppConfig.CompanyID && r.ID == projectId)
                                                .OrderBy(r => r.Name)
                                                .FirstOrDefault();
                // Null when no project matches.
                return projectRec?.Name;
            }
        }

        internal static List<Project> getUnFinishedRecords()
        {
            using (var sce = new BraraVel.scheduleClientEntities())
            {
                // Only rows whose IsComplete equals false are kept; getFinishedRecords keeps those
                // equal to true.
                return sce.Project.Where(r => r.CompanyID == csAppConfig.CompanyID && r.IsComplete == false)
                                  .OrderBy(r => r.Name)
                                  .ToList();
            }
        }

        internal static List<Project> getFinishedRecords()
        {
            using (var sce = new scheduleClientEntities())
            {
                return sce.Project.Where(r => r.CompanyID == csAppConfig.CompanyID && r.IsComplete == true)
                                  .OrderBy(r => r.Name)
                                  .ToList();
            }
        }

        internal static List<Project> getOnlyAssignedToRecords(int userId)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Collects the project ID of every assignment to the user; a project assigned
                // twice just appears twice, which Contains below ignores.
                List<int> projectsIds = sce.Assignment.Where(r => r.AssignedToID == userId).Select(r => r.ProjectID).ToList();
                
                // For company ID 2 a fixed project ID is added, so that project is listed for
                // every user of that company even without an assignment.
                if (csAppConfig.CompanyID == 2) 
                {
                    projectsIds.Add(473);
                }

                // The company filter still applies, so an assigned project of another company is
                // dropped.
                return sce.Project.Where(r => r.CompanyID == csAppConfig.CompanyID && projectsIds.Contains(r.ID))
                                  .OrderBy(r => r.Name)
                                  .ToList();
            }
        }
    }
}
