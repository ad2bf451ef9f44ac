/*
 * Carries QC configurations and their log entries into and out of the configuration service.
 */
using qc.QC.Configuration.TestConfiguration.Dto;

namespace gardenor.lims.qc.QC.Configuration
{
    /// <summary>
    /// Shared by create and update. Create reads the top-level instrument, mean and SD and ignores
    /// the row list, while reading for update and updating use only the row list.
    /// </summary>
    public class CreateUpdateQCConfigurationDto
    {
        public string Name { get; set; }
        public Guid QCInfoId { get; set; }
        public int TestId { get; set; }
        public int InstrumentId { get; set; }
        public double AssignedMean { get; set; }
        public double AssignedSD { get; set; }
        public Guid? QCSettingsTemplateId { get; set; }
        public bool Active { get; set; }
        public List<TestConfigurationDto> IndividualConfigurations { get; set; } = new List<TestConfigurationDto>();
    }

    /// <summary>
    /// The configuration flattened with its QC name, lot number, level name and template name for
    /// listing.
    /// </summary>
    public class QCConfigurationDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public Guid QCInfoId { get; set; }
        public string QCName { get; set; }
        public string QCLotNumber { get; set; }
        public string QCLevelName { get; set; }
        public int TestId { get; set; }
        public Guid? QCSettingsTemplateId { get; set; }
        public string QCSettingsTemplateName { get; set; }
        public bool Active { get; set; }
        public List<TestConfigurationDto> IndividualConfigurations { get; set; } = new List<TestConfigurationDto>();
    }

    public class QCConfigurationLogDto
    {
        public DateTime CreationTime { get; set; }
        public string UserName { get; set; }
        public string Changes { get; set; }
    }
}
