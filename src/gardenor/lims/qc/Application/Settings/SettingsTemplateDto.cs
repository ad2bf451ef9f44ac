namespace gardenor.lims.qc.Settings
{
    /// <summary>
    /// The settings template form. Rules is comma-separated integers, one for each rule that is
    /// not Off: rule id * 10 + 1 for Warning, + 2 for Rejection.
    /// </summary>
    public class SettingsTemplateDto
    {
        public Guid? Id { get; set; }
        public string Name { get; set; }
        public int? ActiveAnalyticalRunHours { get; set; }
        public bool IsDefault { get; set; }
        public bool ActiveStatus { get; set; }
        public string Rules { get; set; }
    }
}
