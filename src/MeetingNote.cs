namespace BraraVel
{
    using System;
    
    /// <summary>
    /// A note taken in a meeting; an "Action" note has a responsible person and a due date.
    /// </summary>
    public partial class MeetingNote
    {
        public int ID { get; set; }
        public int MeetingID { get; set; }
        public string Text { get; set; }
        public string Type { get; set; }
        public string Responsible { get; set; }
        public Nullable<System.DateTime> DueDate { get; set; }
    
        public virtual Meeting Meeting { get; set; }
    }
}
