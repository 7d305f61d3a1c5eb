namespace BraraVel
{
    using System;
    
    /// <summary>
    /// Grants a user a discipline.
    /// </summary>
    public partial class UserDiscipline
    {
        public int ID { get; set; }
        public int UserID { get; set; }
        public int DisciplineID { get; set; }
    
        public virtual Discipline Discipline { get; set; }
    }
}
