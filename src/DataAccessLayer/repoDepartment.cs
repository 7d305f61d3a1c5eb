/*
 * Loads the departments of the configured company, sorted by name.
 */
namespace BraraVel.DataAccessLayer
{
    using BraraVel.Logic.Objects;
    using System.Collections.Generic;
    using System.Linq;

    class repoDepartment
    {
        /// <summary>
        /// بازیابی سمت  آن شرکت
        /// </summary>
        internal static List<Department> getRecords()
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // The list is filtered by csAppConfig.CompanyID and materialized before the
                // context is disposed.
                return db.Department.Where(r => r.CompanyID == csAppConfig.CompanyID).OrderBy(r => r.Name).ToList();
            }
        }
    }
}
