using System;

namespace BraraVel.Logic.Objects
{
    /// <summary>
    /// A message on an assignment; AtOwnersPage is true when the reader wrote it.
    /// </summary>
    class csMessage
    {
        public int RecID { get; set; }
        public int OwnerID { get; set; }
        public int AssignmentID { get; set; }
        public bool AtOwnersPage { get; set; }
        public string OwnerName { get; set; }
        public string OwnerStatus { get; set; }
        public string Text { get; set; }
        public DateTime Date { get; set; }
    }
}
