/*
 * A QC level as sent to clients, with its result type as a plain int.
 */
namespace gardenor.lims.qc.EnumDto
{
    public class QCLevelEnumDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int QCResultTypeId { get; set; }
    }
}
