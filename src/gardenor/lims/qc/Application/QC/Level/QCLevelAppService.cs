/*
 * Returns the seeded QC levels of one result type as id and name pairs.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.SelectTwoDto;
using Microsoft.EntityFrameworkCore;

namespace gardenor.lims.qc.QC.Level
{
    public class QCLevelAppService : IQCLevelAppService
    {
        private readonly qcDbContext DbContext;

        public QCLevelAppService(qcDbContext dbContext)
        {
            DbContext = dbContext;
        }

        public Task<List<SelectTwoItemDto>> GetQcLevelByResultTypeIdAsync(int resultTypeId)
        {
            // Sorted by Id: result type 1 gives Level 1, Level 2 and Level 3; an unmatched type
            // gives an empty list.
            return DbContext.QCLevels.Where(x => x.QCResultTypeId == resultTypeId).OrderBy(x => x.Id)
                .Select(x => new SelectTwoItemDto { Id = x.Id, Text = x.Name }).ToListAsync();
        }
    }
}
