namespace gardenor.lims.qc.SelectTwoDto
{
    /// <summary>
    /// One option of a lookup list.
    /// </summary>
    public class SelectTwoItemDto
    {
        public int Id { get; set; }
        public string Text { get; set; }
    }
}
