/*
 * Stores a QC configuration, its per-instrument rows with assigned mean and SD, and text log
 * entries of its changes, all linked by QCConfigurationId.
 */
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.SettingsTemplate;

namespace gardenor.lims.qc.QC.Configuration
{
    /// <summary>
    /// A QC info measured for a test under a settings template, with one row per instrument.
    /// </summary>
    public class QCConfiguration
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid QCInfoId { get; set; }
        public QCInfo QCInfo { get; set; }
        public int TestId { get; set; }
        /// <summary>
        /// Null when no template is chosen or after the template is deleted, because the context
        /// sets it to null then.
        /// </summary>
        public Guid? QCSettingsTemplateId { get; set; }
        public QCSettingsTemplate QCSettingsTemplate { get; set; }
        public bool Active { get; set; }
        /// <summary>
        /// Starts empty so a new configuration can take rows before it is saved.
        /// </summary>
        public List<QCIndividualConfiguration> IndividualConfigurations { get; set; } = new List<QCIndividualConfiguration>();
    }

    public class QCIndividualConfiguration
    {
        public Guid Id { get; set; }
        public Guid QCConfigurationId { get; set; }
        public int InstrumentId { get; set; }
        public double AssignedMean { get; set; }
        public double AssignedSD { get; set; }
        public bool Active { get; set; }
    }

    public class QCConfigurationLog
    {
        public Guid Id { get; set; }
        public Guid QCConfigurationId { get; set; }
        public DateTime CreationTime { get; set; }
        public string UserName { get; set; }
        /// <summary>
        /// Free text written by the configuration service, beginning with Created: or Changed:.
        /// </summary>
        public string Changes { get; set; }
    }
}
