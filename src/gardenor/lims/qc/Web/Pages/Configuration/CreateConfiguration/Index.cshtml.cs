using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.AspNetCore.Mvc.Rendering;
using gardenor.lims.qc.Application.Contracts.Configuration;
using gardenor.lims.qc.Application.Contracts.QCInfos;
using gardenor.lims.qc.Application.Contracts.Tests;
using gardenor.lims.qc.Domain.Shared;
using gardenor.lims.qc.Application.Contracts.Configuration.QCConfigurationSettingsTemplates;
using gardenor.lims.qc.Application.Contracts.MasterValues;
using gardenor.lims.qc.Application.Contracts.Settings.Setting;
using gardenor.lims.qc.Application.Contracts.Settings.SettingTemplate;
using Volo.Abp.AspNetCore.Mvc.UI.Bootstrap.TagHelpers.Modal;

namespace gardenor.lims.qc.Web.Pages.Configuration.CreateConfiguration
{
    public class IndexModel : QcPageModel
    {
        /// <summary>
        /// The view binds test, instrument, mean, SD and the active flag through this DTO; the
        /// department, lot and template dropdowns use their own field names.
        /// </summary>
        public Application.Contracts.Configuration.CreateConfigurationDto QCConfigurationDto { get; set; }
        public SelectList Instruments { get; set; }
        public SelectList Tests { get; set; }
        public SelectList LabDepartments { get; set; }
        public SelectList SettingTemplates { get; set; }
        public SelectList QCLotNumbers { get; set; }
        public string ConfigurationCode { get; set; }
        public IndexModel() : base()
        {

            // Starts with an empty DTO so the bound form fields render its default values.
            QCConfigurationDto = new Application.Contracts.Configuration.CreateConfigurationDto();
        }

 }
}
