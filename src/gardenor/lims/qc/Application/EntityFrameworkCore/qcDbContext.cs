/*
 * Entity Framework Core context for the QC tables, with one set per entity. It keeps level ids
 * under code control, lets configurations outlive their settings template, and seeds the five
 * fixed QC levels that the level and result services read.
 */
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.Level;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Results;
using Microsoft.EntityFrameworkCore;

namespace gardenor.lims.qc.EntityFrameworkCore
{
    public class qcDbContext : DbContext
    {
        public DbSet<QCLevel> QCLevels { get; set; }
        public DbSet<QCInfo> QCInfos { get; set; }
        public DbSet<QCSettingsTemplate> QCSettingsTemplates { get; set; }
        public DbSet<QCConfiguration> QCConfigurations { get; set; }
        public DbSet<QCIndividualConfiguration> QCIndividualConfigurations { get; set; }
        public DbSet<QCConfigurationLog> QCConfigurationLogs { get; set; }
        public DbSet<QCResult> QCResults { get; set; }

        public qcDbContext(DbContextOptions<qcDbContext> options) : base(options)
        {
        }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Level ids are never generated by the database, so the seeded ids 1 to 5 stay fixed
            // and any further level must set its own Id.
            modelBuilder.Entity<QCLevel>().Property(x => x.Id).ValueGeneratedNever();
            // Deleting a settings template sets QCSettingsTemplateId of its configurations to null
            // instead of deleting them.
            modelBuilder.Entity<QCConfiguration>().HasOne(x => x.QCSettingsTemplate).WithMany().OnDelete(DeleteBehavior.SetNull);
            // Ids 1 to 3 are result type 1 and ids 4 and 5 are type 2, so a lookup by type 2
            // returns Negative and Positive.
            modelBuilder.Entity<QCLevel>().HasData(
                new QCLevel { Id = 1, Name = "Level 1", QCResultTypeId = (int)QCResultType.Quantitative },
                new QCLevel { Id = 2, Name = "Level 2", QCResultTypeId = (int)QCResultType.Quantitative },
                new QCLevel { Id = 3, Name = "Level 3", QCResultTypeId = (int)QCResultType.Quantitative },
                new QCLevel { Id = 4, Name = "Negative", QCResultTypeId = (int)QCResultType.Qualitative },
                new QCLevel { Id = 5, Name = "Positive", QCResultTypeId = (int)QCResultType.Qualitative });
        }
    }
}
