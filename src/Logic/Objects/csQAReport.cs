namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A QA report of a project with the names of its project, work, subject and user.
    /// </summary>
    class csQAReport
    {
        public int Id { get; set; }
        public string projectName { get; set; }
        public string workName { get; set; }
        public string subjectName { get; set; }
        public string userName { get; set; }
        public System.DateTime datetime { get; set; }
    }
}
