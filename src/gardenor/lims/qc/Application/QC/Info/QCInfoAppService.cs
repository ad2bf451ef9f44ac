/*
 * Reads and writes QC infos through the shared context. Reads include the level where the DTO
 * shows it. Writes copy every editable field from the input through Copy, so adding and updating
 * set the same fields.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.EnumDto;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.QC.Info
{
    public class QCInfoAppService : IQCInfoAppService
    {
        private readonly qcDbContext DbContext;

        public QCInfoAppService(qcDbContext dbContext)
        {
            DbContext = dbContext;
        }

        public async Task<PagedResultDto<QCInfoDto>> GetListAsync(QCInfoGetListInput input)
        {
            // A null LabDepartmentId lists the infos of every department.
            var query = DbContext.QCInfos.Include(x => x.QCLevel).Where(x => input.LabDepartmentId == null || x.LabDepartmentId == input.LabDepartmentId);
            var items = await query.OrderBy(x => x.Name).Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync().ConfigureAwait(false);
            // The count uses the filtered query without paging: 30 matches with SkipCount 20 and
            // MaxResultCount 10 give TotalCount 30 and 10 items.
            return new PagedResultDto<QCInfoDto>(await query.CountAsync().ConfigureAwait(false), items.Select(MapToDto).ToList());
        }

        public async Task<QCInfoDto> GetAsync(Guid id)
        {
            // FirstAsync throws InvalidOperationException when no info has this id.
            return MapToDto(await DbContext.QCInfos.Include(x => x.QCLevel).FirstAsync(x => x.Id == id).ConfigureAwait(false));
        }

        public Task<List<string>> GetQcLotNumbersByLabDepertmentIdAsync(int labDepartmentId)
        {
            // Each lot number appears once, in sorted order.
            return DbContext.QCInfos.Where(x => x.LabDepartmentId == labDepartmentId).Select(x => x.QCLotNumber).Distinct().OrderBy(x => x).ToListAsync();
        }

        public async Task<CreateUpdateQCInfoDto> GetInfoForUpdateWithLevelAsync(Guid id)
        {
            // The level is not loaded; only QCLevelId is copied, and Name comes back as QCName.
            var info = await DbContext.QCInfos.FirstAsync(x => x.Id == id).ConfigureAwait(false);
            return new CreateUpdateQCInfoDto
            {
                QCName = info.Name,
                QCManufacturer = info.QCManufacturer,
                QCLotNumber = info.QCLotNumber,
                QCLevelId = info.QCLevelId,
                LabDepartmentId = info.LabDepartmentId,
                QCIdentifier = info.QCIdentifier,
                ExpiryDate = info.ExpiryDate
            };
        }

        public Task<QCInfoDto> GetWithLevelAsync(Guid id)
        {
            // Gives the same result as GetAsync, level included.
            return GetAsync(id);
        }

        public async Task<QCInfoSaveResultDto> AddInfoAsync(CreateUpdateQCInfoDto input)
        {
            // Copy leaves Id alone, so the new Id is set here first.
            var info = new QCInfo { Id = Guid.NewGuid() };
            DbContext.QCInfos.Add(Copy(input, info));
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
            // Success is always true when this line is reached; failures surface as exceptions.
            return new QCInfoSaveResultDto { Success = true, Id = info.Id };
        }

        public async Task UpdateAsync(Guid id, CreateUpdateQCInfoDto input)
        {
            // The tracked entity is changed in place and written by SaveChangesAsync; an unknown
            // id throws.
            Copy(input, await DbContext.QCInfos.FirstAsync(x => x.Id == id).ConfigureAwait(false));
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Writes all editable fields and returns the same instance, so AddInfoAsync can add it in
        /// one call.
        /// </summary>
        private static QCInfo Copy(CreateUpdateQCInfoDto input, QCInfo info)
        {
            info.Name = input.QCName;
            info.QCManufacturer = input.QCManufacturer;
            info.QCLotNumber = input.QCLotNumber;
            info.QCLevelId = input.QCLevelId;
            info.LabDepartmentId = input.LabDepartmentId;
            info.QCIdentifier = input.QCIdentifier;
            info.ExpiryDate = input.ExpiryDate;
            return info;
        }

        /// <summary>
        /// QCLevel in the DTO is null unless the entity's level was loaded.
        /// </summary>
        public static QCInfoDto MapToDto(QCInfo info)
        {
            return new QCInfoDto
            {
                Id = info.Id,
                Name = info.Name,
                QCManufacturer = info.QCManufacturer,
                QCLotNumber = info.QCLotNumber,
                QCLevelId = info.QCLevelId,
                QCLevel = info.QCLevel == null ? null : new QCLevelEnumDto { Id = info.QCLevel.Id, Name = info.QCLevel.Name, QCResultTypeId = info.QCLevel.QCResultTypeId },
                LabDepartmentId = info.LabDepartmentId,
                QCIdentifier = info.QCIdentifier,
                ExpiryDate = info.ExpiryDate
            };
        }
    }
}
