namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// Planned and actual progress of one folder and discipline, as ratios of its estimate.
    /// </summary>
    class DisciplineProgressDto
    {
        public string Folder { get; set; }
        public string Discipline { get; set; }
        public double PlannedRatio { get; set; }
        public double ActualRatio { get; set; }
    }
}
