/*
 * Reads and writes assignment message records. Each method opens its own scheduleClientEntities
 * context in a using block and returns only materialized lists, so nothing is shared between calls
 * and results stay usable after the context is disposed. The read methods select by record IDs or
 * by assignment. GetMessages also flags which messages belong to a given owner. Create inserts one
 * row stamped with the local clock time.
 */
namespace BraraVel.DataAccessLayer
{
    using BraraVel.Logic.Objects;
    using System.Collections.Generic;
    using System.Linq;

    class repoAssignmentMessage
    {

        /// <summary>
        /// مشخصات تکلیف‌های مربوط به پیام‌های داده شده را برمیگرداند
        /// </summary>
        internal static List<(int recId, int assignmentId, int? workId, string projectName, string workName, string ownerStatus)> GetAssignmentsFromRecIds(List<int> recIds)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // Distinct runs in the database query on the anonymous projection, so identical
                // rows collapse before loading. The first ToList moves the work into memory, where
                // the rows become value tuples, because tuple literals cannot appear in a query
                // expression tree. An empty recIds list matches nothing and yields an empty list.
                return db.AssignmentMessage
                .Where(r => recIds.Contains(r.ID))
                .Select(r => new 
                {
                    recId = r.ID,
                    assignmentId = r.Assignment.ID,
                    workId = r.Assignment.WorkID,
                    projectName = r.Assignment.Project.Name,
                    workName = r.Assignment.WorkName,
                    ownerStatus = r.OwnerStatus
                })
                .Distinct()// جلوگیری از تکرار
                .ToList()   // ← خروج به حافظه
                .Select(x => (
                                x.recId,
                                x.assignmentId,
                                x.workId,
                                x.projectName,
                                x.workName,
                                x.ownerStatus
                                      ))
                .ToList();  // ← دیگر نیازی به string.Equals و همه چیز LINQ-to-Objects است
            }
        }

        /// <summary>
        /// آیدی پیامهای ذخیره شده ای که غیر از صاحب پست ایجاد کرده را برمیگرداند
        /// </summary>
        internal static List<int> GetMessagesExceptYou(int assignmentID, int ownerID)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // Returns the IDs of the assignment's messages whose owner differs from ownerID,
                // in ascending ID order. For example, message 3 owned by user 5 and message 4
                // owned by user 7, with ownerID 5, give [4].
                return db.AssignmentMessage
                    .Where(r =>
                               r.AssignmentID == assignmentID &&
                               r.OwnerID != ownerID)
                                .OrderBy(r => r.ID)
                                .ToList()
                                .Select(r => r.ID).ToList();                
            }
        }

        /// <summary>
        /// بازیابی پیام‌های یک تکلیف
        /// </summary>
        internal static List<csMessage> GetMessages(int assignmentID,int ownerID)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // The projection runs after ToList but still inside the using block, so r.User is
                // read while the context is alive. AtOwnersPage is true only when the message's
                // OwnerID equals ownerID.
                return db.AssignmentMessage
                    .Where(r =>
                               r.AssignmentID == assignmentID)
                                .OrderBy(r => r.ID)
                                .ToList()
                                .Select(r => new csMessage
                                {
                                    RecID = r.ID,
                                    AtOwnersPage = ownerID==r.OwnerID,
                                    OwnerName=r.User.Name,
                                    OwnerStatus =r.OwnerStatus,
                                    Text=r.Text,
                                    Date=r.CreateDate,
                                }).ToList();
            }
        }

        /// <summary>
        /// ذخیره کردن پیام جدید
        /// </summary>
        /// <param name="message"></param>
        internal static void Create(csMessage message)
        {
            using (scheduleClientEntities db = new scheduleClientEntities())
            {
                // CreateDate comes from System.DateTime.Now, not from the message object. RecID is
                // not set here.
                db.AssignmentMessage.Add(new AssignmentMessage() { 
                    
                    OwnerID=message.OwnerID,
                    OwnerStatus=message.OwnerStatus,
                    Text=message.Text,
                    CreateDate=System.DateTime.Now,
                    AssignmentID=message.AssignmentID
                });
                // Nothing is written to the database until this call.
                db.SaveChanges();
            }            
        }
    }
}
