/*
 * Reads and writes QC configurations and keeps a text log of each change. Creating and updating
 * first fetch test and instrument names through GlabProxy, so the log shows names rather than ids.
 * One SaveChangesAsync call then writes the entity changes and the log entry together. Updates
 * compare each field through Change, which records the difference and applies it in one step;
 * AddLog only queues the entry on the shared context.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.QC.DDLsResult;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using qc.QC.Configuration.TestConfiguration.Dto;

namespace gardenor.lims.qc.QC.Configuration
{
    public class QCConfigurationAppService : IQCConfigurationAppService
    {
        private readonly qcDbContext DbContext;
        private readonly IHttpContextAccessor HttpContextAccessor;
        private readonly IConfiguredGlabProxy GlabProxy;

        public QCConfigurationAppService(qcDbContext dbContext, IHttpContextAccessor httpContextAccessor, IConfiguredGlabProxy glabProxy)
        {
            DbContext = dbContext;
            HttpContextAccessor = httpContextAccessor;
            GlabProxy = glabProxy;
        }

        public async Task<List<QCConfigurationDto>> GetListAsync()
        {
            // Loads every configuration with its info, level, template and rows in one query.
            // QCInfo and its level are required, but the template may be missing, hence the null
            // check below.
            var configurations = await DbContext.QCConfigurations.Include(x => x.QCInfo).ThenInclude(x => x.QCLevel)
                .Include(x => x.QCSettingsTemplate).Include(x => x.IndividualConfigurations).OrderBy(x => x.Name).ToListAsync().ConfigureAwait(false);
            return configurations.Select(x => new QCConfigurationDto
            {
                Id = x.Id,
                Name = x.Name,
                QCInfoId = x.QCInfoId,
                QCName = x.QCInfo.Name,
                QCLotNumber = x.QCInfo.QCLotNumber,
                QCLevelName = x.QCInfo.QCLevel.Name,
                TestId = x.TestId,
                QCSettingsTemplateId = x.QCSettingsTemplateId,
                QCSettingsTemplateName = x.QCSettingsTemplate?.Name,
                Active = x.Active,
                IndividualConfigurations = x.IndividualConfigurations.OrderBy(r => r.InstrumentId).Select(MapToDto).ToList()
            }).ToList();
        }

        /// <summary>
        /// Stores the configuration with its first instrument row, taken from the top-level fields.
        /// </summary>
        public async Task<Guid> CreateAsync(CreateUpdateQCConfigurationDto input)
        {
            // The configuration and its first row share input.Active;
            // input.IndividualConfigurations is not read here.
            var configuration = new QCConfiguration
            {
                Id = Guid.NewGuid(),
                Name = input.Name,
                QCInfoId = input.QCInfoId,
                TestId = input.TestId,
                QCSettingsTemplateId = input.QCSettingsTemplateId,
                Active = input.Active
            };
            // Added through the collection, so the row gets its QCConfigurationId from the
            // navigation when saved.
            configuration.IndividualConfigurations.Add(new QCIndividualConfiguration
            {
                Id = Guid.NewGuid(),
                InstrumentId = input.InstrumentId,
                AssignedMean = input.AssignedMean,
                AssignedSD = input.AssignedSD,
                Active = input.Active
            });
            DbContext.QCConfigurations.Add(configuration);
            // Names are fetched before saving; if either call throws, SaveChangesAsync is never
            // reached and nothing is written.
            var test = await GlabDDLResultDto.NamesAsync(GlabProxy.GetTestsAsync()).ConfigureAwait(false);
            var instrument = await GlabDDLResultDto.NamesAsync(GlabProxy.GetInstrumentsAsync()).ConfigureAwait(false);
            // An id missing from a name list gives that list's default value in the text.
            AddLog(configuration.Id, $"Created: test {test.GetValueOrDefault(input.TestId)}, instrument {instrument.GetValueOrDefault(input.InstrumentId)}, mean {input.AssignedMean}, SD {input.AssignedSD}, active {input.Active}");
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
            return configuration.Id;
        }

        public async Task<CreateUpdateQCConfigurationDto> GetConfigurationForUpdateAsync(Guid id)
        {
            // FirstAsync throws InvalidOperationException when no configuration has this id.
            var configuration = await DbContext.QCConfigurations.Include(x => x.IndividualConfigurations).FirstAsync(x => x.Id == id).ConfigureAwait(false);
            // Only the row list is filled; the top-level InstrumentId, AssignedMean and AssignedSD
            // stay at their defaults.
            return new CreateUpdateQCConfigurationDto
            {
                Name = configuration.Name,
                QCInfoId = configuration.QCInfoId,
                TestId = configuration.TestId,
                QCSettingsTemplateId = configuration.QCSettingsTemplateId,
                Active = configuration.Active,
                IndividualConfigurations = configuration.IndividualConfigurations.OrderBy(x => x.InstrumentId).Select(MapToDto).ToList()
            };
        }

        /// <summary>
        /// Stores name, test, template and the instrument rows: a row without an Id is added, the
        /// others are changed; the changes are written to the log.
        /// </summary>
        public async Task UpdateAsync(Guid id, CreateUpdateQCConfigurationDto input)
        {
            var configuration = await DbContext.QCConfigurations.Include(x => x.IndividualConfigurations).FirstAsync(x => x.Id == id).ConfigureAwait(false);
            // Both name lists and all templates are loaded up front so every change text can show
            // names.
            var test = await GlabDDLResultDto.NamesAsync(GlabProxy.GetTestsAsync()).ConfigureAwait(false);
            var instrument = await GlabDDLResultDto.NamesAsync(GlabProxy.GetInstrumentsAsync()).ConfigureAwait(false);
            var templates = await DbContext.QCSettingsTemplates.ToListAsync().ConfigureAwait(false);
            var changes = new List<string>();
            Change(changes, "name", configuration.Name, input.Name, x => configuration.Name = x);
            // Old and new test ids are written as their names from the test list.
            Change(changes, "test", configuration.TestId, input.TestId, x => configuration.TestId = x, x => test.GetValueOrDefault(x));
            // A null template id, or one with no match, shows as empty in the text.
            Change(changes, "settings template", configuration.QCSettingsTemplateId, input.QCSettingsTemplateId, x => configuration.QCSettingsTemplateId = x, x => templates.FirstOrDefault(t => t.Id == x)?.Name);
            // A null row list counts as empty; stored rows that the input leaves out are neither
            // changed nor removed.
            foreach (var row in input.IndividualConfigurations ?? new List<TestConfigurationDto>())
            {
                // Rows are matched by Id, so a row whose Id matches no stored row is added as a
                // new one.
                var individual = configuration.IndividualConfigurations.FirstOrDefault(x => x.Id == row.Id);
                if (individual == null)
                {
                    // The new row gets a fresh Id, whatever row.Id holds.
                    DbContext.QCIndividualConfigurations.Add(new QCIndividualConfiguration
                    {
                        Id = Guid.NewGuid(),
                        QCConfigurationId = configuration.Id,
                        InstrumentId = row.InstrumentId,
                        AssignedMean = row.AssignedMean,
                        AssignedSD = row.AssignedSD,
                        Active = row.Active
                    });
                    changes.Add($"instrument {instrument.GetValueOrDefault(row.InstrumentId)} added: mean {row.AssignedMean}, SD {row.AssignedSD}, active {row.Active}");
                    continue;
                }
                // The prefix is built before the instrument id can change, so every text for this
                // row names the instrument it had; mean 100 changed to 105 logs "instrument <name>
                // mean 100 -> 105".
                var prefix = $"instrument {instrument.GetValueOrDefault(individual.InstrumentId)} ";
                Change(changes, prefix + "instrument", individual.InstrumentId, row.InstrumentId, x => individual.InstrumentId = x, x => instrument.GetValueOrDefault(x));
                // Doubles are compared exactly, so any difference at all is logged and stored.
                Change(changes, prefix + "mean", individual.AssignedMean, row.AssignedMean, x => individual.AssignedMean = x);
                Change(changes, prefix + "SD", individual.AssignedSD, row.AssignedSD, x => individual.AssignedSD = x);
                Change(changes, prefix + "active", individual.Active, row.Active, x => individual.Active = x);
            }
            // The log entry is skipped when nothing differs, but SaveChangesAsync still runs.
            if (changes.Count > 0)
            {
                AddLog(configuration.Id, "Changed: " + string.Join("; ", changes));
            }
            await DbContext.SaveChangesAsync().ConfigureAwait(false);
        }

        public Task<List<QCConfigurationLogDto>> GetLogsAsync(Guid id)
        {
            // Newest entries come first; an unknown id gives an empty list.
            return DbContext.QCConfigurationLogs.Where(x => x.QCConfigurationId == id).OrderByDescending(x => x.CreationTime)
                .Select(x => new QCConfigurationLogDto { CreationTime = x.CreationTime, UserName = x.UserName, Changes = x.Changes }).ToListAsync();
        }

        /// <summary>
        /// Records "name old -&gt; new" and calls set only when EqualityComparer&lt;T&gt;.Default
        /// finds the values different; equal values leave both the list and the target alone. By
        /// default, text formats values through interpolation, so null shows as empty. For example,
        /// ("name", "A", "B") adds "name A -&gt; B" and sets "B".
        /// </summary>
        private static void Change<T>(List<string> changes, string name, T oldValue, T newValue, Action<T> set, Func<T, string> text = null)
        {
            if (!EqualityComparer<T>.Default.Equals(oldValue, newValue))
            {
                text ??= x => $"{x}";
                changes.Add($"{name} {text(oldValue)} -> {text(newValue)}");
                set(newValue);
            }
        }

        /// <summary>
        /// Only queues the entry on the context; the caller's SaveChangesAsync writes it together
        /// with the data. CreationTime is local time, and UserName is null outside a request or
        /// without an identity.
        /// </summary>
        private void AddLog(Guid configurationId, string changes)
        {
            DbContext.QCConfigurationLogs.Add(new QCConfigurationLog
            {
                Id = Guid.NewGuid(),
                QCConfigurationId = configurationId,
                CreationTime = DateTime.Now,
                UserName = HttpContextAccessor.HttpContext?.User.Identity?.Name,
                Changes = changes
            });
        }

        /// <summary>
        /// Copies one row to its DTO, Id included, so a later update can match it.
        /// </summary>
        private static TestConfigurationDto MapToDto(QCIndividualConfiguration row)
        {
            return new TestConfigurationDto { Id = row.Id, InstrumentId = row.InstrumentId, AssignedMean = row.AssignedMean, AssignedSD = row.AssignedSD, Active = row.Active };
        }
    }
}
