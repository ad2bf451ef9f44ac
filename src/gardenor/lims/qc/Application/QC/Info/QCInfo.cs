/*
 * Holds a QC material with its lot, level, lab department and expiry, and the result types whose
 * numbers match QCLevel.QCResultTypeId.
 */
using gardenor.lims.qc.QC.Level;

namespace gardenor.lims.qc.QC.Info
{
    public class QCInfo
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string QCManufacturer { get; set; }
        public string QCLotNumber { get; set; }
        public int QCLevelId { get; set; }
        public QCLevel QCLevel { get; set; }
        public int LabDepartmentId { get; set; }
        public string QCIdentifier { get; set; }
        public DateTime ExpiryDate { get; set; }
    }

    public enum QCResultType
    {
        Quantitative = 1,
        Qualitative = 2
    }
}
