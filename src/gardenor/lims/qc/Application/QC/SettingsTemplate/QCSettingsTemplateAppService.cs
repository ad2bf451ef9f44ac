/*
 * Manages settings templates and their per-rule statuses. Saving gives a template one rule row for
 * every RuleEnum value, with the status decoded from the input's Rules string by ParseRules.
 * Whenever a template is made default, the flag is cleared on all others directly in the database.
 * Reads include the rule rows and map them sorted by rule id.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.Settings;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Volo.Abp.Application.Dtos;

namespace gardenor.lims.qc.QC.SettingsTemplate
{
    public class QCSettingsTemplateAppService : IQCSettingsTemplateAppService
    {
        private readonly qcDbContext DbContext;
        private readonly IHttpContextAccessor HttpContextAccessor;

        public QCSettingsTemplateAppService(qcDbContext dbContext, IHttpContextAccessor httpContextAccessor)
        {
            DbContext = dbContext;
            HttpContextAccessor = httpContextAccessor;
        }

        public async Task<PagedResultDto<QCSettingsTemplateDto>> GetListAsync(QCSettingsTemplateGetListInput input)
        {
            // Newest first; TotalCount counts all templates, not just the page.
            var items = await DbContext.QCSettingsTemplates.Include(x => x.QCSettingsTemplateRules).OrderByDescending(x => x.CreationTime)
                .Skip(input.SkipCount).Take(input.MaxResultCount).ToListAsync().ConfigureAwait(false);
            return new PagedResultDto<QCSettingsTemplateDto>(await DbContext.QCSettingsTemplates.CountAsync().ConfigureAwait(false), items.Select(MapToDto).ToList());
        }

        public async Task<QCSettingsTemplateDto> GetAsync(Guid id)
        {
            return MapToDto(await DbContext.QCSettingsTemplates.Include(x => x.QCSettingsTemplateRules).FirstAsync(x => x.Id == id).ConfigureAwait(false));
        }

        /// <summary>
        /// Creates a template, or updates the one whose Id is given; every rule gets the status that
        /// Rules encodes for it, Inactive where it is left out.
        /// </summary>
        public async Task<QCSettingsTemplateDto> UpdateSettingsTemplate(SettingsTemplateDto input)
        {
            // With an Id, the stored template and its rules are loaded, and an unknown Id throws.
            // Without one, a new template is added with the caller's name and the current local
            // time.
            var template = input.Id.HasValue
                ? await DbContext.QCSettingsTemplates.Include(x => x.QCSettingsTemplateRules).FirstAsync(x => x.Id == input.Id).ConfigureAwait(false)
                : DbContext.QCSettingsTemplates.Add(new QCSettingsTemplate
                {
                    Id = Guid.NewGuid(),
                    CreatorUserName = HttpContextAccessor.HttpContext?.User.Identity?.Name,
                    CreationTime = DateTime.Now
                }).Entity;
            if (input.Id.HasValue)
            {
                template.LastModificationTime = DateTime.Now;
            }
            template.Name = input.Name;
            // A missing run-hours value is stored as 0.
            template.ActiveAnalyticalRunHours = input.ActiveAnalyticalRunHours ?? 0;
            template.ActiveStatus = input.ActiveStatus;
            template.IsDefault = input.IsDefault;
            var statuses = ParseRules(input.Rules);
            // Every rule in RuleEnum gets a row, created when missing, so a saved template always
            // covers all rules; rule ids in Rules that RuleEnum lacks are ignored.
            foreach (RuleEnum rule in Enum.GetValues(typeof(RuleEnum)))
            {
                var templateRule = template.QCSettingsTemplateRules.FirstOrDefault(x => x.QCRuleId == (int)rule);
                if (templateRule == null)
                {
                    templateRule = new QCSettingsTemplateRule { Id = Guid.NewGuid(), QCRuleId = (int)rule };
                    template.QCSettingsTemplateRules.Add(templateRule);
                }
                // For example, Rules "12" gives rule 1 status 2, and every other rule becomes
                // Inactive.
                templateRule.RuleStatus = statuses.GetValueOrDefault((int)rule, RuleStatusEnum.Inactive);
            }
            if (template.IsDefault)
            {
                // ExecuteUpdateAsync runs at once in the database, before SaveChangesAsync writes
                // this template. For a new template no stored row has its Id yet, so every
                // existing template is cleared.
                await DbContext.QCSettingsTemplates.Where(x => x.Id != template.Id).ExecuteUpdateAsync(x => x.SetProperty(t => t.IsDefault, false)).ConfigureAwait(false);
            }
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
            return MapToDto(template);
        }

        /// <summary>
        /// Each value is the rule id * 10 + 1 for Warning or + 2 for Rejection.
        /// </summary>
        public static Dictionary<int, RuleStatusEnum> ParseRules(string rules)
        {
            // Null or empty gives no statuses, and "31,52" gives {3: 1, 5: 2}. A part that is not
            // an integer throws FormatException, and the same rule id twice throws
            // ArgumentException.
            return string.IsNullOrEmpty(rules)
                ? new Dictionary<int, RuleStatusEnum>()
                : rules.Split(',').Select(int.Parse).ToDictionary(x => x / 10, x => (RuleStatusEnum)(x % 10));
        }

        public async Task MarkAsDefaultAsync(Guid id)
        {
            // One UPDATE sets IsDefault to true for the matching template and false for all
            // others; an unknown id leaves no template marked default.
            await DbContext.QCSettingsTemplates.ExecuteUpdateAsync(x => x.SetProperty(t => t.IsDefault, t => t.Id == id)).ConfigureAwait(false);
        }

        public async Task DeleteAsync(Guid id)
        {
            // An unknown id throws; configurations that use the template remain, with their
            // template id set to null.
            DbContext.QCSettingsTemplates.Remove(await DbContext.QCSettingsTemplates.FirstAsync(x => x.Id == id).ConfigureAwait(false));
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
        }

        /// <summary>
        /// Rules are listed by rule id; the collection must be loaded, as every caller here
        /// ensures.
        /// </summary>
        private static QCSettingsTemplateDto MapToDto(QCSettingsTemplate template)
        {
            return new QCSettingsTemplateDto
            {
                Id = template.Id,
                Name = template.Name,
                ActiveAnalyticalRunHours = template.ActiveAnalyticalRunHours,
                ActiveStatus = template.ActiveStatus,
                IsDefault = template.IsDefault,
                CreatorUserName = template.CreatorUserName,
                CreationTime = template.CreationTime,
                LastModificationTime = template.LastModificationTime,
                QCSettingsTemplateRules = template.QCSettingsTemplateRules.OrderBy(x => x.QCRuleId)
                    .Select(x => new QCSettingsTemplateRuleDto { QCRuleId = x.QCRuleId, RuleStatus = x.RuleStatus }).ToList()
            };
        }
    }
}
