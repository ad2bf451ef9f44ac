namespace gardenor.lims.qc.Localization
{
    /// <summary>
    /// The module's texts, read from Localization/qc/en.json.
    /// </summary>
    public class qcResource
    {
    }
}
