/*
 * A discipline is a named item owned by one company through CompanyID and the Company navigation.
 * The constructor gives it empty UserDiscipline and Work sets, so callers can add to them right
 * away without first checking for null.
 */
using System.Collections.Generic;

namespace BraraVel
{
    public class Discipline
    {
        public Discipline()
        {
            this.UserDiscipline = new HashSet<UserDiscipline>();
            this.Work = new HashSet<Work>();
        }

        public int ID { get; set; }
        public string Name { get; set; }
        public int CompanyID { get; set; }
    
        public virtual ICollection<UserDiscipline> UserDiscipline { get; set; }
        public virtual Company Company { get; set; }
        public virtual ICollection<Work> Work { get; set; }
    }
}
