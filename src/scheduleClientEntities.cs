/*
 * This is the Entity Framework context for the scheduler database, opened on the connection string
 * in csAppConfig.baseStr. The static constructor turns off database initialization.
 * OnModelCreating maps the entity classes onto the existing tables: table names stay singular, and
 * the relations whose key columns EF cannot find by name are spelled out. The model is built once
 * per context type on first use, so a mapping change takes effect at the next program start.
 */
namespace BraraVel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    
    public partial class scheduleClientEntities : DbContext
    {
        /// <summary>
        /// A null initializer keeps EF from creating, migrating or checking the database against
        /// this model, so a schema mismatch surfaces as an error in a query or save.
        /// </summary>
        static scheduleClientEntities()
        {
            Database.SetInitializer<scheduleClientEntities>(null);
        }
    
        /// <summary>
        /// Connection string comes from csAppConfig.baseStr, like generalEntities.
        /// </summary>
        public scheduleClientEntities()
            : base(csAppConfig.baseStr)
        {
        }
    
        /// <summary>
        /// Maps the classes onto the existing tables: singular names, ID identity keys, and the
        /// foreign keys whose names EF conventions can't find. The schema is not created here.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Each entity then maps to the table named exactly as its class, as the existing
            // schema needs.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            // Assignment points at User three times, and EF cannot pair User, User1 and User2 with
            // their columns by name. AssignedToID and ControllerID are optional, so an assignment
            // may lack either one, while AssignedByID is required.
            modelBuilder.Entity<Assignment>().HasOptional(a => a.User).WithMany().HasForeignKey(a => a.AssignedToID);
            modelBuilder.Entity<Assignment>().HasOptional(a => a.User1).WithMany().HasForeignKey(a => a.ControllerID);
            modelBuilder.Entity<Assignment>().HasRequired(a => a.User2).WithMany().HasForeignKey(a => a.AssignedByID);
            modelBuilder.Entity<AssignmentMessage>().HasRequired(m => m.User).WithMany().HasForeignKey(m => m.OwnerID);
            // Both ends of a Hiearchy row are required users, the master and the child; WithMany()
            // leaves User without collections back to these rows.
            modelBuilder.Entity<Hiearchy>().HasRequired(h => h.User).WithMany().HasForeignKey(h => h.MasterUserID);
            modelBuilder.Entity<Hiearchy>().HasRequired(h => h.User1).WithMany().HasForeignKey(h => h.ChildUserID);
            modelBuilder.Entity<WorkAfford>().HasRequired(w => w.User).WithMany().HasForeignKey(w => w.PersonID);
            modelBuilder.Entity<Work>().HasRequired(w => w.User).WithMany().HasForeignKey(w => w.AddedByID);
            // Optional, so a link may have no SchedulerID and no ProjectEquipment.
            modelBuilder.Entity<EquipmentLink>().HasOptional(l => l.ProjectEquipment).WithMany().HasForeignKey(l => l.SchedulerID);
        }
    
        /// <summary>
        /// Entities with no configuration line above are mapped by convention alone, with an ID
        /// property as key.
        /// </summary>
        public virtual DbSet<Assignment> Assignment { get; set; }
        public virtual DbSet<AssignmentMessage> AssignmentMessage { get; set; }
        public virtual DbSet<Company> Company { get; set; }
        public virtual DbSet<CompanySetting> CompanySetting { get; set; }
        public virtual DbSet<Department> Department { get; set; }
        public virtual DbSet<Discipline> Discipline { get; set; }
        public virtual DbSet<Equipment> Equipment { get; set; }
        public virtual DbSet<EquipmentLink> EquipmentLink { get; set; }
        public virtual DbSet<EquipmentSubCategory> EquipmentSubCategory { get; set; }
        public virtual DbSet<EquipmentSystem> EquipmentSystem { get; set; }
        public virtual DbSet<Folder> Folder { get; set; }
        public virtual DbSet<Hiearchy> Hiearchy { get; set; }
        public virtual DbSet<MasterApproveDate> MasterApproveDate { get; set; }
        public virtual DbSet<Meeting> Meeting { get; set; }
        public virtual DbSet<MeetingNote> MeetingNote { get; set; }
        public virtual DbSet<Params> Params { get; set; }
        public virtual DbSet<Project> Project { get; set; }
        public virtual DbSet<ProjectEquipment> ProjectEquipment { get; set; }
        public virtual DbSet<ProjectLink> ProjectLink { get; set; }
        public virtual DbSet<QAReport> QAReport { get; set; }
        public virtual DbSet<QAReportItem> QAReportItem { get; set; }
        public virtual DbSet<QAReportItemType> QAReportItemType { get; set; }
        public virtual DbSet<QASubject> QASubject { get; set; }
        public virtual DbSet<Resource> Resource { get; set; }
        public virtual DbSet<Serialized> Serialized { get; set; }
        public virtual DbSet<Transmittal> Transmittal { get; set; }
        public virtual DbSet<TransmittalDwg> TransmittalDwg { get; set; }
        public virtual DbSet<User> User { get; set; }
        public virtual DbSet<UserDiscipline> UserDiscipline { get; set; }
        public virtual DbSet<Work> Work { get; set; }
        public virtual DbSet<WorkAfford> WorkAfford { get; set; }
        public virtual DbSet<WorkDetail> WorkDetail { get; set; }
    }
}
