/*
 * Represents a company by ID and name and gathers the departments, disciplines, folders, projects,
 * users, settings, equipment, resources and other records that belong to it through navigation
 * collections.
 */
namespace BraraVel
{
    using System.Collections.Generic;
    
    public class Company
    {
        /// <summary>
        /// Each navigation collection starts as an empty HashSet, so a new company can be filled
        /// before it is saved and none of these collections is null.
        /// </summary>
        public Company()
        {
            this.Department = new HashSet<Department>();
            this.Discipline = new HashSet<Discipline>();
            this.Folder = new HashSet<Folder>();
            this.Project = new HashSet<Project>();
            this.User = new HashSet<User>();
            this.CompanySetting = new HashSet<CompanySetting>();
            this.Equipment = new HashSet<Equipment>();
            this.EquipmentSystem = new HashSet<EquipmentSystem>();
            this.Serialized = new HashSet<Serialized>();
            this.Resource = new HashSet<Resource>();
            this.QASubject = new HashSet<QASubject>();
        }
    
        public int ID { get; set; }
        public string Name { get; set; }
    
        public virtual ICollection<Department> Department { get; set; }
        public virtual ICollection<Discipline> Discipline { get; set; }
        public virtual ICollection<Folder> Folder { get; set; }
        public virtual ICollection<Project> Project { get; set; }
        public virtual ICollection<User> User { get; set; }
        /// <summary>
        /// Per-company named settings, each a single row holding a boolean or string value.
        /// </summary>
        public virtual ICollection<CompanySetting> CompanySetting { get; set; }
        public virtual ICollection<Equipment> Equipment { get; set; }
        public virtual ICollection<EquipmentSystem> EquipmentSystem { get; set; }
        public virtual ICollection<Serialized> Serialized { get; set; }
        public virtual ICollection<Resource> Resource { get; set; }
        public virtual ICollection<QASubject> QASubject { get; set; }
    }
}
