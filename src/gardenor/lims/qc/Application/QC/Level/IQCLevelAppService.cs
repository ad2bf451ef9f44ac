/*
 * Defines a lookup of the QC levels of one result type as id and text items.
 */
using gardenor.lims.qc.SelectTwoDto;
using Volo.Abp.Application.Services;

namespace gardenor.lims.qc.QC.Level
{
    public interface IQCLevelAppService : IApplicationService
    {
        Task<List<SelectTwoItemDto>> GetQcLevelByResultTypeIdAsync(int resultTypeId);
    }
}
