namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// One item of a QA report: its item type's name, whether it was checked, and its note.
    /// </summary>
    class csQAReportItem
    {
        public string itemName { get; set; }
        public bool isControlled { get; set; }
        public string Note { get; set; }
    }
}
