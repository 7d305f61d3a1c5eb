/*
 * A plain row of report figures with settable properties; every value, percentages included, is
 * filled in by the code that builds the report, and none is computed here.
 */
namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// One person's row of a work in a report: estimated, selected-period and cumulative actuals.
    /// </summary>
    class csWorkReportItem
    {
        public string Employee { get; set; }
        public string ProjectName { get; set; }
        public string FolderName { get; set; }
        public string WorkName { get; set; }
        public string DrawingNo { get; set; }
        public double Estimated { get; set; }
        public double ActualSelectedDate { get; set; }
        /// <summary>
        /// Percentages are stored as given; nothing here ties them to Estimated or checks their
        /// range.
        /// </summary>
        public double ActualSelectedDatePercentage { get; set; }
        public double ActualCumulative { get; set; }
        public double ActualCumulativePercentage { get; set; }
        public double ActualCumulativeOfPerson { get; set; }
        public double ActualCumulativePercentageOfPerson { get; set; }
        public double Variance { get; set; }
        public double VariancePercentage { get; set; }
        public bool IsRevision { get; set; }
    }
}
