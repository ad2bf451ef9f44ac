namespace gardenor.lims.qc.Settings
{
    /// <summary>
    /// The fields that the settings template form posts.
    /// </summary>
    public class CreateSettingsTemplateViewModel : SettingsTemplateDto
    {
    }
}
