/*
 * Reads and changes the configured company's resources in the schedule database. Each call opens
 * its own context and scopes lookups to the company ID. Deletion is refused while any work still
 * refers to the resource.
 */
using BraraVel.Logic.Objects;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    class repoResource
    {
        internal static List<Resource> getAllRecords()
        {
            using (var sce = new scheduleClientEntities())
                {
                    return sce.Resource.Where(r => r.CompanyID == csAppConfig.CompanyID)
                                       .OrderBy(r => r.Name)
                                       .ToList();
                }
        }

        internal static void updateRecord(Resource resource)
        {
            using (var sce = new scheduleClientEntities())
            {
                // Matches on both ID and company, so a resource of another company is never
                // updated.
                var rec = sce.Resource.Where(r=> r.ID == resource.ID && r.CompanyID == csAppConfig.CompanyID).FirstOrDefault();
                // An unknown ID leaves nothing to update and returns without any signal.
                if (rec == null) { return; }
                // Only the name is copied; other fields of the passed resource are ignored.
                rec.Name = resource.Name;
                sce.SaveChanges();
            }
        }

        internal static Resource getResourceRecordById(int id)
        {
            using (var sce = new scheduleClientEntities())
            {
                return sce.Resource.Where(r => r.CompanyID == csAppConfig.CompanyID && r.ID == id ).FirstOrDefault();
            }
        }

        /// <returns>returns true if deleted, false if not deleted or not found</returns>
        internal static bool deleteResourceIfEmpty(int resourceId, out string message)
        {
            // The message stays empty on success and is set only when the resource is not found
            // or still used by a work.
            message = "";
            using(var sce = new scheduleClientEntities())
            {
                var resourceRecord = sce.Resource.Where(f => f.ID == resourceId && f.CompanyID == csAppConfig.CompanyID).FirstOrDefault();

                if (resourceRecord == null)
                {
                    message = "Resource not found.";
                    return false;
                }

                // Any work row with this ResourceID blocks the delete, whatever its company.
                if (sce.Work.Any(w => w.ResourceID == resourceId))
                {
                    message = "Resource is in use.";
                    return false;
                }

                sce.Resource.Remove(resourceRecord);
                sce.SaveChanges();
                return true;

            }
            
        }

        internal static bool ResourceCreate(string resourceName)
        {
            try
            {
                using (scheduleClientEntities scheduleServer = new scheduleClientEntities())
                {
                    var resource = new Resource
                    {
                        Name = resourceName,
                        CompanyID = csAppConfig.CompanyID
                    };
                    
                    scheduleServer.Resource.Add(resource);
                    // SaveChanges returns the number of rows written, so one insert gives 1 and
                    // true.
                    return scheduleServer.SaveChanges() > 0;
                }
            }
            catch (Exception)
            {
                // Any exception is reported as false, with no message to the caller.
                return false;
            }
        }
    }
}
