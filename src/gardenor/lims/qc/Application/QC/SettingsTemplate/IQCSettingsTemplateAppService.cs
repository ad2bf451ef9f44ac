/*
 * Defines paged and single reads of settings templates, saving one from a settings DTO, making one
 * the only default, and deleting.
 */
using gardenor.lims.qc.Settings;
using Volo.Abp.Application.Dtos;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.QC.SettingsTemplate
{
    public interface IQCSettingsTemplateAppService : IApplicationService
    {
        Task<PagedResultDto<QCSettingsTemplateDto>> GetListAsync(QCSettingsTemplateGetListInput input);
        Task<QCSettingsTemplateDto> GetAsync(Guid id);
        Task<QCSettingsTemplateDto> UpdateSettingsTemplate(SettingsTemplateDto input);
        Task MarkAsDefaultAsync(Guid id);
        Task DeleteAsync(Guid id);
    }
}
