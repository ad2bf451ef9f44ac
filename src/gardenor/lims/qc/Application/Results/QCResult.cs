using gardenor.lims.qc.QC.Configuration;

namespace gardenor.lims.qc.Results
{
    /// <summary>
    /// A QC result of a configuration on an instrument, with the names of the rules it violated.
    /// </summary>
    public class QCResult
    {
        public Guid Id { get; set; }
        public Guid QCConfigurationId { get; set; }
        public QCConfiguration QCConfiguration { get; set; }
        public int TestId { get; set; }
        public int InstrumentId { get; set; }
        public double? Result { get; set; }
        public string TextResult { get; set; }
        public DateTime ResultDate { get; set; }
        public DateTime CreationTime { get; set; }
        public string Flags { get; set; }
        public int LabLocationId { get; set; }
        public string RejectedRules { get; set; }
        public string WarningRules { get; set; }
        public string TroubleshootingNote { get; set; }
    }
}
