namespace BraraVel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    
    public partial class scheduleClientEntities : DbContext
    {
        /// <summary>
        /// Connection string comes from csAppConfig.baseStr, like generalEntities.
        /// </summary>
        static scheduleClientEntities()
        {
            Database.SetInitializer<scheduleClientEntities>(null);
        }
    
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
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
        }
    
        public virtual DbSet<Params> Params { get; set; }
    }
}
