namespace gardenor.lims.qc.GlabProxy
{
    /// <summary>
    /// The lab system's lists, each answered as {"Data":[{"Key":1,"Value":"..."}]}.
    /// </summary>
    public interface IConfiguredGlabProxy
    {
        Task<string> GetLabDepartmentsAsync();
        Task<string> GetTestsAsync();
        Task<string> GetInstrumentsAsync();
    }
}
