namespace BraraVel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.ModelConfiguration.Conventions;
    
    public partial class analyticsEntities : DbContext
    {
        static analyticsEntities()
        {
            Database.SetInitializer<analyticsEntities>(null);
        }
    
        /// <summary>
        /// Connection string comes from csAppConfig.analyticsBaseStr, like generalEntities.
        /// </summary>
        public analyticsEntities()
            : base(csAppConfig.analyticsBaseStr)
        {
        }
    
        /// <summary>
        /// Maps the classes onto the existing analytics tables: singular names, ID identity keys,
        /// and Category1 following CategoryID (Category is the text column).
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            modelBuilder.Entity<WeightInfo>().HasOptional(w => w.Category1).WithMany(c => c.WeightInfo).HasForeignKey(w => w.CategoryID);
        }
    
        public virtual DbSet<WeightInfo> WeightInfo { get; set; }
        public virtual DbSet<SubCategory> SubCategory { get; set; }
        public virtual DbSet<Category> Category { get; set; }
        public virtual DbSet<Yacht> Yacht { get; set; }
    }
}
