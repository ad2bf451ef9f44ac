/*
 * Defines the QC configuration operations: listing, creating, reading for edit, updating, and
 * reading one configuration's change log, newest first.
 */
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.QC.Configuration
{
    public interface IQCConfigurationAppService : IApplicationService
    {
        Task<List<QCConfigurationDto>> GetListAsync();
        Task<Guid> CreateAsync(CreateUpdateQCConfigurationDto input);
        Task<CreateUpdateQCConfigurationDto> GetConfigurationForUpdateAsync(Guid id);
        Task UpdateAsync(Guid id, CreateUpdateQCConfigurationDto input);
        Task<List<QCConfigurationLogDto>> GetLogsAsync(Guid id);
    }
}
