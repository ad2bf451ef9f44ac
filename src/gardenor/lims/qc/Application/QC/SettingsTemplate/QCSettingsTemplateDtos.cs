/*
 * Carries a settings template with its rule statuses sorted by rule id, and the paging input for
 * listing templates.
 */
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.QC.SettingsTemplate
{
    public class QCSettingsTemplateDto
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// Stays 0 when the saving input gave no value.
        /// </summary>
        public int ActiveAnalyticalRunHours { get; set; }
        public bool ActiveStatus { get; set; }
        public bool IsDefault { get; set; }
        public string CreatorUserName { get; set; }
        public DateTime CreationTime { get; set; }
        /// <summary>
        /// Null until the template is first updated.
        /// </summary>
        public DateTime? LastModificationTime { get; set; }
        public List<QCSettingsTemplateRuleDto> QCSettingsTemplateRules { get; set; } = new List<QCSettingsTemplateRuleDto>();
    }

    public class QCSettingsTemplateRuleDto
    {
        public int QCRuleId { get; set; }
        public RuleStatusEnum RuleStatus { get; set; }
    }

    public class QCSettingsTemplateGetListInput : PagedResultRequestDto
    {
    }
}
