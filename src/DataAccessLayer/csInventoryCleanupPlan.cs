/*
 * Holds the row ids an inventory cleanup will delete and the projects it keeps, and renders them
 * as a text report. Callers fill the public lists, check IsEmpty to see whether there is anything
 * to delete, and then call BuildSummary to show the counts.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;

namespace BraraVel.DataAccessLayer
{
    /// <summary>
    /// Exactly what will be removed, and which projects are kept.
    /// </summary>
    internal class csInventoryCleanupPlan
    {
        /// <summary>
        /// Ids and names are kept in separate lists, and only the names appear in the summary.
        /// </summary>
        internal List<int>    KeepProjectIds       = new List<int>();
        internal List<string> KeepProjectNames     = new List<string>();
        internal List<int>    ProjectEquipmentIds  = new List<int>();
        internal List<int>    EquipmentLinkIds     = new List<int>();
        /// <summary>
        /// These rows are counted in the report but are not in the delete totals.
        /// </summary>
        internal List<int>    UnlinkedWeightIds    = new List<int>();
        internal List<int>    EquipmentIds         = new List<int>();
        internal List<int>    SubCategoryIds       = new List<int>();
        internal List<int>    SystemIds           = new List<int>();
        internal List<KeyValuePair<string, int>> AffectedProjects = new List<KeyValuePair<string, int>>();

        internal bool IsEmpty
        {
            get
            {
                // Only four lists decide emptiness, so a plan whose only entries are in
                // EquipmentLinkIds, UnlinkedWeightIds or AffectedProjects still counts as empty.
                return ProjectEquipmentIds.Count == 0 && EquipmentIds.Count == 0 &&
                       SubCategoryIds.Count == 0 && SystemIds.Count == 0;
            }
        }

        internal string BuildSummary()
        {
            StringBuilder s = new StringBuilder();
            s.AppendLine("KEPT PROJECTS (" + KeepProjectNames.Count + ")");
            // An empty keep list gets a warning line instead of a bare zero count.
            if (KeepProjectNames.Count == 0)
            {
                s.AppendLine("   (none — EVERY project's inventory will be cleared!)");
            }
            else
            {
                foreach (string name in KeepProjectNames)
                    s.AppendLine("   • " + name);
            }
            s.AppendLine();
            s.AppendLine("WILL BE DELETED");
            s.AppendLine("   EquipmentLink .......... " + EquipmentLinkIds.Count);
            s.AppendLine("   ProjectEquipment ....... " + ProjectEquipmentIds.Count);
            s.AppendLine("   Equipment (catalog) .... " + EquipmentIds.Count);
            s.AppendLine("   EquipmentSubCategory ... " + SubCategoryIds.Count);
            s.AppendLine("   EquipmentSystem ........ " + SystemIds.Count);
            // The analytics section is printed only when at least one WeightInfo row loses its
            // link.
            if (UnlinkedWeightIds.Count > 0)
            {
                s.AppendLine();
                s.AppendLine("ANALYTICS (not deleted)");
                s.AppendLine("   " + UnlinkedWeightIds.Count + " WeightInfo row(s) lose their scheduler link");
                s.AppendLine("   and will show up as unsynced again.");
            }

            if (AffectedProjects.Count > 0)
            {
                s.AppendLine();
                s.AppendLine("PROJECTS BEING EMPTIED (" + AffectedProjects.Count + ")");
                // Projects are listed by row count, highest first, so counts of 3 and 12 print the
                // 12 line first.
                foreach (KeyValuePair<string, int> p in AffectedProjects.OrderByDescending(x => x.Value))
                    s.AppendLine("   • " + p.Key + "  —  " + p.Value + " row(s)");
            }
            return s.ToString();
        }
    }
}
