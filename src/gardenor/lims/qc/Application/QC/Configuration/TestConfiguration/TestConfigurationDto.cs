namespace qc.QC.Configuration.TestConfiguration.Dto
{
    /// <summary>
    /// One instrument row of a configuration.
    /// </summary>
    public class TestConfigurationDto
    {
        public Guid? Id { get; set; }
        public int InstrumentId { get; set; }
        public double AssignedMean { get; set; }
        public double AssignedSD { get; set; }
        public bool Active { get; set; }
    }
}
