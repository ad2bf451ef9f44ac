/*
 * Covers QC result entry and the control-rule evaluation behind it. Each scenario builds, through
 * the application services, a QC info, a settings template with a rule string and a 24-hour run,
 * and a configuration with mean 100 and SD 5 on instrument 1. Results are then posted through the
 * create modal or saved through IQCResultAppService, and the rejected and warning rule names are
 * compared. ControlRuleManager is also checked directly on series of scores.
 */
using System.Net.Http.Json;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Results;
using gardenor.lims.qc.Review;
using gardenor.lims.qc.Settings;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.qc.Tests
{
    public class ResultTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public ResultTests(QcApplication app)
        {
            App = app;
        }

        private async Task<Guid> ConfigurationAsync(string lot, string rules, int testId, bool withTemplate = true)
        {
            using var scope = App.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IQCInfoAppService>().AddInfoAsync(new CreateUpdateQCInfoDto { QCName = "Control", QCLotNumber = lot, QCLevelId = 1, LabDepartmentId = 1 });
            // In the rule string each entry is a rule id followed by a status digit, 1 for warning
            // and 2 for rejection, as ParseRules in the settings tests shows. Here rule 1 reports
            // as 1-2s, rule 2 as 1-3s and rule 3 as 2-2s.
            var template = await scope.ServiceProvider.GetRequiredService<IQCSettingsTemplateAppService>().UpdateSettingsTemplate(new SettingsTemplateDto { Name = lot, ActiveAnalyticalRunHours = 24, ActiveStatus = true, Rules = rules });
            var info = await scope.ServiceProvider.GetRequiredService<qcDbContext>().QCInfos.FirstAsync(x => x.QCLotNumber == lot);
            // With withTemplate false the configuration has no template, which the evaluation test
            // expects to yield no rules at all.
            return await scope.ServiceProvider.GetRequiredService<IQCConfigurationAppService>().CreateAsync(new CreateUpdateQCConfigurationDto
            {
                Name = lot, QCInfoId = info.Id, TestId = testId, InstrumentId = 1, AssignedMean = 100, AssignedSD = 5, Active = true,
                QCSettingsTemplateId = withTemplate ? template.Id : null
            });
        }

        private async Task<(string, string)> RulesAsync(Guid configurationId, double? value, DateTime date, int testId)
        {
            using var scope = App.Services.CreateScope();
            // A null value is saved as the text result Positive instead of a number. The two rule
            // strings are returned as stored.
            var saved = await scope.ServiceProvider.GetRequiredService<IQCResultAppService>().CreateAsync(new CreateQCResultDto
            {
                TestId = testId, InstrumentId = 1, QCConfigurationId = configurationId, Result = value, TextResult = value == null ? "Positive" : null, ResultDate = date
            }, 1);
            return (saved.RejectedRules, saved.WarningRules);
        }

        [Fact]
        public async Task Result_is_saved_with_the_lab_location_and_answered_with_its_rules()
        {
            var id = await ConfigurationAsync("RES-WEB", "11,22,32", 1);
            var client = await App.SignInAsync("admin");
            // The create modal opens with a default date-time in the yyyy-MM-ddTHH:mm form.
            Assert.Matches("value=\"\\d{4}-\\d\\d-\\d\\dT\\d\\d:\\d\\d\"", await client.GetStringAsync("/Result/CreateModal/Index"));
            // The Levels handler lists a configuration, labelled with its level and name, only for
            // its own test and instrument. Changing either id hides it.
            Assert.Contains($"\"id\":\"{id}\",\"text\":\"Level 1 - RES-WEB\"", await client.GetStringAsync("/Result/CreateModal/Index?handler=Levels&testId=1&instrumentId=1"));
            Assert.DoesNotContain(id.ToString(), await client.GetStringAsync("/Result/CreateModal/Index?handler=Levels&testId=1&instrumentId=2"));
            Assert.DoesNotContain(id.ToString(), await client.GetStringAsync("/Result/CreateModal/Index?handler=Levels&testId=2&instrumentId=1"));

            async Task<HttpResponseMessage> PostAsync(string level, string value) => await client.PostAsync("/Result/CreateModal/Index", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["Result.TestId"] = "1", ["Result.InstrumentId"] = "1", ["Result.QCConfigurationId"] = level,
                ["Result.Result"] = value, ["Result.ResultDate"] = "2025-03-01T10:00"
            }));
            // A post without a level is refused with the validation message. The re-rendered form
            // keeps the chosen test, shown as Glucose, and the posted date.
            var refused = await (await PostAsync("", "130")).Content.ReadAsStringAsync();
            Assert.Contains("The QCConfigurationId field is required.", refused);
            Assert.Contains("Glucose", refused);
            Assert.Contains("value=\"2025-03-01T10:00\"", refused);
            Assert.Equal("Accepted", (await (await PostAsync(id.ToString(), "101")).Content.ReadFromJsonAsync<Answer>()).Message);
            // With mean 100 and SD 5, 101 scores 0.2 and is accepted, and 111 scores 2.2, a 1-2s
            // warning. 120 scores 4, which breaks 1-3s and, together with the preceding 2.2, 2-2s,
            // while still counting as a 1-2s warning. Each result is judged against those posted
            // before it, so the order of these posts matters.
            Assert.Equal("Warning rules: 1-2s", (await (await PostAsync(id.ToString(), "111")).Content.ReadFromJsonAsync<Answer>()).Message);
            var answer = await (await PostAsync(id.ToString(), "120")).Content.ReadFromJsonAsync<Answer>();
            Assert.Equal(("1-3s, 2-2s", "1-2s"), (answer.RejectedRules, answer.WarningRules));
            Assert.Equal("Rejected rules: 1-3s, 2-2s; Warning rules: 1-2s", answer.Message);

            using var scope = App.Services.CreateScope();
            var stored = await scope.ServiceProvider.GetRequiredService<qcDbContext>().QCResults.Where(x => x.QCConfigurationId == id).ToListAsync();
            Assert.Equal(3, stored.Count);
            // Only the three accepted posts are stored, each with lab location 1.
            Assert.All(stored, x => Assert.Equal(1, x.LabLocationId));
            Assert.Equal("1-3s, 2-2s", stored.Single(x => x.Id == answer.Id).RejectedRules);
        }

        /// <summary>
        /// Shape of the JSON answer. ReadFromJsonAsync matches its camel-case properties without
        /// regard to case.
        /// </summary>
        private record Answer(Guid Id, string Message, string RejectedRules, string WarningRules);

        [Fact]
        public void Each_rule_fires_on_its_series_and_not_on_the_others()
        {
            // Each case is a series of scores in units of SD. A score past a limit counts only at
            // the start of the series: 1.9 then 2.5 does not fire 1-2s, and 2.1, 1.9, 2.5 does not
            // fire 2-2s.
            bool Fires(RuleEnum rule, params double[] scores) => ControlRuleManager.IsViolated(rule, scores);
            Assert.True(Fires(RuleEnum.Rule1_2s, -2.1));
            Assert.False(Fires(RuleEnum.Rule1_2s, 1.9, 2.5));
            Assert.True(Fires(RuleEnum.Rule1_3s, 3.1));
            Assert.False(Fires(RuleEnum.Rule1_3s, -2.9));
            Assert.True(Fires(RuleEnum.Rule2_2s, -2.1, -2.2));
            Assert.False(Fires(RuleEnum.Rule2_2s, 2.1, -2.2));
            Assert.False(Fires(RuleEnum.Rule2_2s, 2.1, 1.9, 2.5));
            Assert.False(Fires(RuleEnum.Rule2_2s, 2.1));
            // R-4s fires for 2.1 and -2.1, but not for 2.1 twice, nor when -1.9 follows 2.1.
            Assert.True(Fires(RuleEnum.RuleR_4s, 2.1, -2.1));
            Assert.False(Fires(RuleEnum.RuleR_4s, 2.1, 2.1));
            Assert.False(Fires(RuleEnum.RuleR_4s, 2.1, -1.9, -2.5));
            // 4-1s needs four scores beyond 1 on the same side, so a 0.9 among them, or only three
            // scores, is not enough.
            Assert.True(Fires(RuleEnum.Rule4_1s, 1.1, 1.5, 1.2, 1.3));
            Assert.False(Fires(RuleEnum.Rule4_1s, 1.1, 1.5, 0.9, 1.3));
            Assert.False(Fires(RuleEnum.Rule4_1s, -1.1, -1.5, -1.2));
            // 10x needs ten scores on one side of the mean, so one score on the other side among
            // ten, or only nine scores, does not fire.
            Assert.True(Fires(RuleEnum.Rule10x, Enumerable.Repeat(-0.2, 10).ToArray()));
            Assert.False(Fires(RuleEnum.Rule10x, Enumerable.Repeat(0.2, 9).Append(-0.1).ToArray()));
            Assert.False(Fires(RuleEnum.Rule10x, Enumerable.Repeat(0.2, 9).ToArray()));
        }

        [Fact]
        public async Task Evaluation_skips_inactive_rules_and_results_outside_the_run_and_keeps_statuses_apart()
        {
            var id = await ConfigurationAsync("RES-EVAL", "11,32", 3);
            var now = new DateTime(2025, 4, 1, 12, 0, 0);
            // Rule 1 (1-2s) warns, rule 3 (2-2s) rejects, and rule 2 (1-3s) is inactive. 112
            // scores 2.4 and only warns. The second 112 also only warns, since the first lies 25
            // hours back, outside the 24-hour run. 120 scores 4: 1-3s stays silent as inactive,
            // while 2-2s fires with the 2.4 before it.
            Assert.Equal(("", "1-2s"), await RulesAsync(id, 112, now.AddHours(-25), 3));
            Assert.Equal(("", "1-2s"), await RulesAsync(id, 112, now, 3));
            Assert.Equal(("2-2s", "1-2s"), await RulesAsync(id, 120, now, 3));
            // A text-only result and a configuration without a template both yield null rule
            // strings rather than empty ones.
            Assert.Equal((null, null), await RulesAsync(id, null, now, 3));

            var withoutTemplate = await ConfigurationAsync("RES-NONE", "11,22", 4, false);
            Assert.Equal((null, null), await RulesAsync(withoutTemplate, 130, now, 4));
        }
    }
}
