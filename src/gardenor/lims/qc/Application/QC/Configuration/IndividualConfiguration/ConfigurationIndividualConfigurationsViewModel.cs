/*
 * Holds a list of per-instrument configuration rows for a view.
 */
using qc.QC.Configuration.TestConfiguration.Dto;

namespace qc.QC.Configuration.IndividualConfiguration.Dto
{
    public class ConfigurationIndividualConfigurationsViewModel
    {
        public List<TestConfigurationDto> Individuals { get; set; }
    }
}
