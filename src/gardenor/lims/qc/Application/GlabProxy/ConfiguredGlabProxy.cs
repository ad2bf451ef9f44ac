namespace gardenor.lims.qc.GlabProxy
{
    /// <summary>
    /// Calls the lab system over HTTP; the base address is Glab:BaseAddress in appsettings.json.
    /// </summary>
    public class ConfiguredGlabProxy : IConfiguredGlabProxy
    {
        private readonly HttpClient HttpClient;

        public ConfiguredGlabProxy(HttpClient httpClient)
        {
            HttpClient = httpClient;
        }

        public Task<string> GetLabDepartmentsAsync() => HttpClient.GetStringAsync("api/lab-departments");

        public Task<string> GetTestsAsync() => HttpClient.GetStringAsync("api/tests");

        public Task<string> GetInstrumentsAsync() => HttpClient.GetStringAsync("api/instruments");
    }
}
