/*
 * Keeps one most-recent approval date per master user and reads the latest one among a set of
 * masters. update only ever moves a stored date forward. getDate falls back to a fixed date when
 * none of the masters has a row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace BraraVel.DataAccessLayer
{
    internal class repoMasterApproveDate
    {
        /// <summary>
        /// The first call for a master inserts a row. Later calls save only when the new date is
        /// later, so an older date never replaces a newer one.
        /// </summary>
        internal static void update(int userId, DateTime mostRecentDate)
        {
            using (var db = new scheduleClientEntities())
            {
                var master = db.MasterApproveDate.Where(r => r.MasterUserID == userId).FirstOrDefault();
                if (master == null)
                {
                    db.MasterApproveDate.Add(new MasterApproveDate()
                    {
                        MasterUserID = userId,
                        MostRecentApproveDate = mostRecentDate
                    });
                    db.SaveChanges();
                }
                else
                {
                    if (master.MostRecentApproveDate < mostRecentDate)
                    {
                        master.MostRecentApproveDate = mostRecentDate;
                        db.SaveChanges();
                    }
                }
            }
        }

        /// <summary>
        /// Picks the latest date across all the given masters. An empty list matches no row and
        /// returns the fixed fallback date.
        /// </summary>
        internal static DateTime getDate(List<User> masterUsers)
        {
            using (var db = new scheduleClientEntities())
            {
                List<int> masterUserIds = masterUsers.Select(r => r.ID).ToList();
                var master = db.MasterApproveDate.Where(r => masterUserIds.Contains(r.MasterUserID)).OrderByDescending(r => r.MostRecentApproveDate).FirstOrDefault();
                if (master == null)
                {
                    return new DateTime(1995, 6, 1);
                }
                else
                {
                    return master.MostRecentApproveDate;
                }
            }
        }
    }
}
