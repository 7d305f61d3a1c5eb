/*
 * One checked-item row, linked to its report and its item type both by id and by navigation
 * property.
 */
namespace BraraVel
{
    using System;
    
    /// <summary>
    /// One checked item of a QA report.
    /// </summary>
    public partial class QAReportItem
    {
        public int ID { get; set; }
        public int QAReportID { get; set; }
        public int QAReportItemTypeID { get; set; }
        /// <summary>
        /// False marks an item that was not checked.
        /// </summary>
        public bool IsControlled { get; set; }
        public string Note { get; set; }
    
        public virtual QAReport QAReport { get; set; }
        public virtual QAReportItemType QAReportItemType { get; set; }
    }
}
