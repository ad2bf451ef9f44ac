namespace gardenor.lims.qc.QC.Level
{
    /// <summary>
    /// A QC level of a result type (Level 1 to 3 for quantitative, Negative and Positive for
    /// qualitative); seeded at start.
    /// </summary>
    public class QCLevel
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int QCResultTypeId { get; set; }
    }
}
