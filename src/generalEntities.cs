/*
 * EF database-first context over the general connection: built from csAppConfig.generalStr, it
 * exposes sets for licenses, versions, materials, shipyards, drawings, projects, users and
 * migration history.
 */
namespace BraraVel
{
    using System;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    
    public partial class generalEntities : DbContext
    {
        public generalEntities()
            : base(csAppConfig.generalStr)
        {
        }
    
        /// <summary>
        /// Throws if EF tries to build the model by code-first conventions, so the connection
        /// string must carry the model metadata.
        /// </summary>
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            throw new UnintentionalCodeFirstException();
        }
    
        public virtual DbSet<License> License { get; set; }
        /// <summary>
        /// Version here resolves to this namespace's entity, not System.Version.
        /// </summary>
        public virtual DbSet<Version> Version { get; set; }
        public virtual DbSet<C__MigrationHistory> C__MigrationHistory { get; set; }
        public virtual DbSet<Drawing> Drawing { get; set; }
        public virtual DbSet<Drawings> Drawings { get; set; }
        public virtual DbSet<Material> Material { get; set; }
        public virtual DbSet<Materials> Materials { get; set; }
        public virtual DbSet<Projects> Projects { get; set; }
        public virtual DbSet<Shipyard> Shipyard { get; set; }
        public virtual DbSet<Shipyards> Shipyards { get; set; }
        public virtual DbSet<Users> Users { get; set; }
        public virtual DbSet<Versions> Versions { get; set; }
    }
}
