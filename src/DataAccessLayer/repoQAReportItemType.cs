/*
 * Adds one QA item type under a subject and returns the database ID it received when saved, unlike
 * the void createItemType in repoQAReport.
 */
using BraraVel.Logic.Objects;

namespace BraraVel.DataAccessLayer
{
    class repoQAReportItemType
    {
        internal static int Create(string name, int subjectId)
        {
            using(var sce = new scheduleClientEntities())
            {
                var created =sce.QAReportItemType.Add(new QAReportItemType() { Name = name, SubjectID = subjectId });
                sce.SaveChanges();
                return created.ID;
            }
        }
    }
}
