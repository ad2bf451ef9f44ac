/*
 * Tests the review page and the troubleshooting modal. Seeding writes configurations, their QC
 * infos and results straight into qcDbContext without rule evaluation, so each result carries the
 * rule strings the test sets. Review takes the filters as form fields and answers a JSON array of
 * results, each joined with its configuration row's mean and SD and with level, lot, test and
 * instrument names. The troubleshooting modal offers one rejected result that still lacks a note
 * at a time.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.QC.Configuration;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.Results;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json.Linq;
using System.Text.RegularExpressions;

namespace gardenor.lims.qc.Tests
{
    public class ReviewTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public ReviewTests(QcApplication app)
        {
            App = app;
        }

        /// <summary>
        /// Lots {lot}-A (level 1: instrument 1 at 100 +- 5, instrument 2 at 102 +- 4) and {lot}-B
        /// (level 2: instrument 1 at 200 +- 10) of Glucose, with results in March 2030 and one in April.
        /// </summary>
        private async Task SeedAsync(string lot, DateTime? day = null, string rejected = "1-3s")
        {
            using var scope = App.Services.CreateScope();
            var db = scope.ServiceProvider.GetRequiredService<qcDbContext>();
            QCConfiguration Configuration(string suffix, int levelId, params QCIndividualConfiguration[] rows)
            {
                // Every configuration gets its own QCInfo with lot number lot+suffix, which is
                // what the review's LotNumber filter matches.
                var configuration = new QCConfiguration { Id = Guid.NewGuid(), Name = lot + suffix, TestId = 1, Active = true, IndividualConfigurations = rows.ToList(),
                    QCInfo = new QCInfo { Id = Guid.NewGuid(), Name = lot, QCLotNumber = lot + suffix, QCLevelId = levelId, LabDepartmentId = 1, ExpiryDate = new DateTime(2031, 1, 1) } };
                db.QCConfigurations.Add(configuration);
                return configuration;
            }
            var a = Configuration("-A", 1, new QCIndividualConfiguration { InstrumentId = 1, AssignedMean = 100, AssignedSD = 5, Active = true },
                new QCIndividualConfiguration { InstrumentId = 2, AssignedMean = 102, AssignedSD = 4, Active = true });
            var b = Configuration("-B", 2, new QCIndividualConfiguration { InstrumentId = 1, AssignedMean = 200, AssignedSD = 10, Active = true });
            // When day is given, every result gets that same date, which the troubleshooting test
            // uses to date its lots before every other result these tests store. Otherwise the
            // text date is parsed.
            void Result(QCConfiguration configuration, int instrumentId, string date, double value, string rejectedRules = "", string warningRules = "") =>
                db.QCResults.Add(new QCResult { Id = Guid.NewGuid(), QCConfiguration = configuration, TestId = 1, InstrumentId = instrumentId, Result = value,
                    ResultDate = day ?? DateTime.Parse(date), LabLocationId = 1, RejectedRules = rejectedRules, WarningRules = warningRules });
            Result(a, 1, "2030-03-01 10:00", 101);
            Result(a, 1, "2030-03-02 10:00", 112, warningRules: "1-2s");
            // 117 is the only result with a rejected rule, set by the rejected parameter, so it is
            // the one troubleshooting finds for the lot.
            Result(a, 1, "2030-03-03 10:00", 117, rejected, "1-2s");
            Result(a, 2, "2030-03-02 11:00", 103);
            Result(b, 1, "2030-03-02 12:00", 205);
            Result(a, 1, "2030-04-01 10:00", 99);
            await db.SaveChangesAsync();
        }

        private async Task<JArray> ReviewAsync(params (string Name, string Value)[] filters)
        {
            var client = await App.SignInAsync("admin");
            // Filters go as repeated form pairs, so a list such as LevelIds is sent as one pair
            // per value.
            var answer = await client.PostAsync("/Review/Index", new FormUrlEncodedContent(filters.Select(x => new KeyValuePair<string, string>(x.Name, x.Value))));
            return JArray.Parse(await answer.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task Review_answers_the_results_of_the_filters_with_their_configuration_row_and_rules()
        {
            await SeedAsync("RV1");
            // The review page opens with Level 2 preselected in its level list.
            Assert.Contains("<option selected=\"selected\" value=\"2\">Level 2</option>", await (await App.SignInAsync("admin")).GetStringAsync("/Review/Index"));

            // TimeTo ends March, so the April result is left out. LotNumber takes a
            // comma-separated list.
            var results = await ReviewAsync(("TimeFrom", "2030-03-01T00:00:00"), ("TimeTo", "2030-03-31T23:59:59"), ("TestId", "1"), ("LotNumber", "RV1-A,RV1-B"),
                ("LevelIds", "1"), ("LevelIds", "2"));

            // Results come ordered by date: 101 on the 1st, then the 2nd's 112, 103 and 205 by
            // hour, then 117 on the 3rd, the rejected one.
            Assert.Equal(new[] { 101d, 112, 103, 205, 117 }, results.Select(x => (double)x["result"]));
            var rejected = results[4];
            // The rejected result belongs to instrument 1 of RV1-A, so it reports that row's mean
            // 100 and SD 5 and the instrument name Cobas c311. Test 1 is named Glucose.
            Assert.Equal(("Level 1", "RV1-A", "Glucose", "Cobas c311", 100d, 5d, "1-3s", "1-2s"), ((string)rejected["levelName"], (string)rejected["lotNumber"],
                (string)rejected["testName"], (string)rejected["instrumentName"], (double)rejected["mean"], (double)rejected["sd"], (string)rejected["rejectedRules"], (string)rejected["warningRules"]));
            // 103 is on instrument 2, so its mean and SD come from that row of the same
            // configuration.
            Assert.Equal((102d, 4d, "Architect i1000"), ((double)results[2]["mean"], (double)results[2]["sd"], (string)results[2]["instrumentName"]));
        }

        [Fact]
        public async Task Review_filters_by_date_range_instruments_levels_and_lots()
        {
            await SeedAsync("RV2");
            // Every query starts on 2 March, so the 1 March result never appears. Without TimeTo,
            // the April result 99 is included.
            async Task<double[]> Values(params (string, string)[] filters) => (await ReviewAsync(filters.Append(("TimeFrom", "2030-03-02T00:00:00")).ToArray()))
                .Select(x => (double)x["result"]).ToArray();

            Assert.Equal(new[] { 112d, 103, 205 }, await Values(("LotNumber", "RV2-A,RV2-B"), ("TimeTo", "2030-03-02T23:59:59")));
            Assert.Equal(new[] { 112d, 103, 205, 117, 99 }, await Values(("LotNumber", "RV2-A,RV2-B")));
            // InstrumentIds keeps only instrument 2's result, LevelIds 2 keeps only lot -B's, and
            // a single lot drops the level-2 result 205.
            Assert.Equal(new[] { 103d }, await Values(("LotNumber", "RV2-A,RV2-B"), ("InstrumentIds", "2")));
            Assert.Equal(new[] { 205d }, await Values(("LotNumber", "RV2-A,RV2-B"), ("LevelIds", "2")));
            Assert.Equal(new[] { 112d, 103, 117, 99 }, await Values(("LotNumber", "RV2-A")));
        }

        [Fact]
        public async Task A_troubleshooting_note_is_stored_and_the_next_rejected_result_follows()
        {
            using (var scope = App.Services.CreateScope())
            {
                // Every stored result without a note gets the note "-", so only the results seeded
                // below remain for the modal. This write changes the shared database for the tests
                // that follow.
                await scope.ServiceProvider.GetRequiredService<qcDbContext>().QCResults.Where(x => x.TroubleshootingNote == null).ExecuteUpdateAsync(s => s.SetProperty(x => x.TroubleshootingNote, "-"));
            }
            // RV3 is dated 1 January 1990 with a 2-2s rejection and RV4 one day later with R-4s.
            // The modal is expected to offer RV3-A's 117 first and then RV4-A's.
            await SeedAsync("RV3", new DateTime(1990, 1, 1), "2-2s");
            await SeedAsync("RV4", new DateTime(1990, 1, 2), "R-4s");
            var client = await App.SignInAsync("admin");
            // The review page shows the troubleshooting button while such a result exists.
            Assert.Contains("id=\"btnTroubleshooting\"", await client.GetStringAsync("/Review/Index"));

            async Task<Guid> NoteAsync(string lot, string rules, string note)
            {
                var modal = await client.GetStringAsync("/Review/Troubleshooting/Index");
                // The modal shows the result's lot, rejected and warning rules, test, instrument
                // and value as input values.
                Assert.All(new[] { lot, rules, "1-2s", "Glucose", "Cobas c311", "117" }, x => Assert.Contains($"value=\"{x}\"", modal));
                // The result's Id is taken from the hidden field and posted back with the note.
                var id = Regex.Match(modal, "name=\"Result.Id\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;
                var saved = await client.PostAsync("/Review/Troubleshooting/Index", new FormUrlEncodedContent(new Dictionary<string, string> { ["Result.Id"] = id, ["Result.TroubleshootingNote"] = note }));
                Assert.Contains("Troubleshooting note saved.", await saved.Content.ReadAsStringAsync());
                return Guid.Parse(id);
            }

            var first = await NoteAsync("RV3-A", "2-2s", "Recalibrated");
            using (var scope = App.Services.CreateScope())
            {
                Assert.Equal("Recalibrated", (await scope.ServiceProvider.GetRequiredService<qcDbContext>().QCResults.FindAsync(first)).TroubleshootingNote);
            }
            await NoteAsync("RV4-A", "R-4s", "Reagent changed");
            // Once both results have notes nothing is left, so the modal says so and the review
            // page drops its button.
            Assert.Contains("Nothing to troubleshoot.", await client.GetStringAsync("/Review/Troubleshooting/Index"));
            Assert.DoesNotContain("id=\"btnTroubleshooting\"", await client.GetStringAsync("/Review/Index"));
        }
    }
}
