namespace gardenor.lims.qc.Shared
{
    public static class LimsConsts
    {
        public const int MaxNumberOfInstrumentsDisplayed = 1000;
    }

    /// <summary>
    /// The quantitative QC levels; the values are the seeded QC level ids.
    /// </summary>
    public enum QCSampleType
    {
        Level1 = 1,
        Level2 = 2,
        Level3 = 3
    }
}
