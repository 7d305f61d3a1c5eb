/*
 * Reads and changes master-to-child links between users, stored as Hiearchy rows, and maps them to
 * csRelation objects. getChildUsers collects every descendant of a master by walking the links
 * level by level through getSubChildUsers. That walk shares one context and one result list across
 * its recursive calls. getOneLevelChildUsers returns only the direct links, and getMasterUsers
 * goes the other way, from a child to its masters.
 */
using BraraVel.Logic.Enums;
using BraraVel.Logic.Objects;
using System.Collections.Generic;
using System.Linq;

namespace BraraVel.DataAccessLayer
{
    internal class repoHierarchy
    {
        /// <summary>
        /// Every returned relation carries MasterID equal to the starting masterId, even for
        /// grandchildren whose direct master is another user. The mapping runs inside the using
        /// block, so User1 is read while the context is still open.
        /// </summary>
        internal static List<csRelation> getChildUsers(int masterId)
        {
            using (var db = new scheduleClientEntities())
            {
                List<Hiearchy> relations = new List<Hiearchy>();
                getSubChildUsers(db, ref relations, masterId);
                return relations.Select(r => new csRelation()
                {
                    HierarchyID = r.ID,
                    ChildName = r.User1.Name,
                    ChildStatus = r.User1.Status,
                    ChildID = r.ChildUserID,
                    MasterID = masterId
                }).ToList();
            }
        }

        /// <summary>
        /// Walks depth-first: this level's links are appended, then each child's own links are
        /// gathered. If any link of this level is already in the list, the whole level is skipped.
        /// This stops the walk when links lead back to a user already visited.
        /// </summary>
        internal static void getSubChildUsers(scheduleClientEntities db, ref List<Hiearchy> relations, int masterId)
        {
            var thisRelations = db.Hiearchy.Where(r => r.MasterUserID == masterId).ToList();

            foreach (var r in thisRelations)
            {
                if (relations.Contains(r))
                {
                    return;
                }
            }

            relations.AddRange(thisRelations);

            foreach (var r in thisRelations)
            {
                getSubChildUsers(db, ref relations, r.ChildUserID);
            }
        }

        /// <summary>
        /// Ids with no matching row are ignored, and all matches are removed in one save.
        /// </summary>
        internal static void deleteRecords(List<int> hierarchyIds)
        {
            using (var db = new scheduleClientEntities())
            {
                db.Hiearchy.RemoveRange(db.Hiearchy.Where(r => hierarchyIds.Contains(r.ID)));
                db.SaveChanges();
            }
        }


        /// <summary>
        /// Returns AlreadyExist when the same master and child pair is already stored, so this
        /// method keeps at most one row per pair.
        /// </summary>
        internal static csEnum.DatabaseRecordCreateResult addNew(int masterId, int childId)
        {
            using (var db = new scheduleClientEntities())
            {
                var record = db.Hiearchy.Where(r => r.MasterUserID == masterId & r.ChildUserID == childId).FirstOrDefault();
                if (record != null)
                {
                    return csEnum.DatabaseRecordCreateResult.AlreadyExist;
                }
                db.Hiearchy.Add(new Hiearchy()
                {
                    MasterUserID = masterId,
                    ChildUserID = childId
                });
                db.SaveChanges();
                return csEnum.DatabaseRecordCreateResult.Successful;
            }
        }

        internal static List<csRelation> getOneLevelChildUsers(int masterId)
        {
            using (var db = new scheduleClientEntities())
            {
               // ToList runs the query first, so the csRelation mapping runs in memory while the
               // context is still open.
               return db.Hiearchy.Where(r => r.MasterUserID == masterId).ToList().Select(r => new csRelation()
                    {
                        HierarchyID = r.ID,
                        ChildName = r.User1.Name,
                        ChildStatus = r.User1.Status,
                        ChildID = r.ChildUserID,
                        MasterID = r.MasterUserID
                    }).ToList();
            }
        }

        internal static List<User> getMasterUsers(int userId)
        {
            using (var db = new scheduleClientEntities())
            {
                // The result holds the master of each link that points at userId. A user with no
                // masters gives an empty list.
                return db.Hiearchy.Where(r => r.ChildUserID == userId).Select(r => r.User).ToList<User>();
            }
        }
    }
}
