/*
 * Shapes one QC result for troubleshooting: its date, value, the rejected and warning rules as
 * plain strings and the note. Small nested objects carry only the configuration's QC info and the
 * names of the result's test and device.
 */
using gardenor.lims.qc.QC.Info;

namespace gardenor.lims.qc.Domain.Shared.Review
{
    /// <summary>
    /// A rejected QC result waiting for its troubleshooting note.
    /// </summary>
    public class qcTroubleshootingNoteDTO
    {
        public Guid Id { get; set; }
        public DateTime ResultDate { get; set; }
        public double? Result { get; set; }
        public string RejectedRules { get; set; }
        public string WarningRules { get; set; }
        public string TroubleshootingNote { get; set; }
        /// <summary>
        /// Holds only the configuration's QC info; no other configuration field is carried.
        /// </summary>
        public qcTroubleshootingConfigurationDTO QCConfiguration { get; set; }
        public qcTroubleshootingResultDTO QcResult { get; set; }
    }

    public class qcTroubleshootingConfigurationDTO
    {
        public QCInfoDto QCInfo { get; set; }
    }

    public class qcTroubleshootingResultDTO
    {
        public qcTestResultDTO TestResult { get; set; }
    }

    public class qcTestResultDTO
    {
        /// <summary>
        /// Test and device names are reached as QcResult.TestResult.Test.Name and
        /// QcResult.TestResult.Device.Name.
        /// </summary>
        public qcNameDTO Test { get; set; }
        public qcNameDTO Device { get; set; }
    }

    public class qcNameDTO
    {
        public string Name { get; set; }
    }
}
