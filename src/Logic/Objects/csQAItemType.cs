namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A checklist item type of a QA subject.
    /// </summary>
    class csQAItemType
    {
        public int Id { get; set; }
        public string name { get; set; }
    }
}
