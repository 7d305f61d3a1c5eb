using System.Collections.Generic;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    class repoDiscipline
    {


        internal static List<string> GetDisciplinesByFolderText(int projectId ,string folderText)
        {
             using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // Distinct removes duplicate names when several works share a discipline; ordering
                // after Distinct keeps the SQL sort on names only. No match gives an empty list.
                return db.Work
                        .Where(w => w.ProjectID == projectId && w.Folder.Name==folderText)
                        .Select(w => w.Discipline.Name)
                        .Distinct()
                        .OrderBy(d => d)
                        .ToList();
            }
        }

        /// <summary>
        /// بازیابی دیسپیلین های همه پروژه ها
        /// </summary>
        internal static List<Discipline> getAllRecords()
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // Limited to the configured company and sorted by name.
                return db.Discipline.Where(r => r.CompanyID == csAppConfig.CompanyID).OrderBy(r => r.Name).ToList();
            }
        }

        /// <summary>
        /// نام بخش‌های کاری که کاربر به آن‌ها دسترسی دارد را دریافت می‌کند.
        /// </summary>
        /// <param name="userID">شماره کاربری که می‌خواهیم بخش‌های کاری او را دریافت کنیم.</param>
        /// <returns>فهرستی از نام بخش‌های کاری</returns>
        internal static List<string> getUserDisciplinesName(int userID)
        {
            using (scheduleClientEntities dc = new scheduleClientEntities())
            {
                return dc.UserDiscipline
                  .Where(r => r.UserID == userID)
                  .Select(r => r.Discipline.Name).ToList();
            }
        }

        /// <summary>
        /// Grants the discipline named "All" only to users whose status is Administrator or
        /// DesignManager; other users and unknown IDs are left unchanged.
        /// </summary>
        internal static void setUserDisciplinesAllForDMandAdmin(int userID)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                User userObj = db.User.Find(userID);
                if (userObj != null) 
                {
                    if (userObj.Status == "Administrator" || userObj.Status == "DesignManager")
                    {
                        //آیا در لیست کاربور ارشته وسل ال اومده 
                        List<string> DisciplinesName = db.UserDiscipline
                      .Where(r => r.UserID == userID)
                      .Select(d => d.Discipline.Name).ToList();
                        // The check prevents adding a second "All" link each time this runs, so
                        // repeated calls are harmless.
                        if (!DisciplinesName.Contains("All"))
                        {
                            //جستجوی نام رشته ، بازیابی آیدی رشته 
                            int? disciplineId
                                = db.Discipline.Where(d => d.Name == "All" && d.CompanyID == csAppConfig.CompanyID)
                                      .Select(d => (int?)d.ID)
                                      .FirstOrDefault();
                            if (disciplineId != null)
                            {
                                db.UserDiscipline.Add(new UserDiscipline() { UserID=userID,DisciplineID=disciplineId.Value});
                                db.SaveChanges();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// یک کاربر به رشته هایی که دسترسی دارد ، دیسپیلن هایش را برمیگرداند 
        /// </summary>
        internal static List<Discipline> getUserDisciplines(int userID)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // Returned Discipline entities are detached once the context is disposed.
                return db.UserDiscipline
                .Where(r => r.UserID == userID)
                .Select(r => r.Discipline).ToList();
            }
        }


    }
}
