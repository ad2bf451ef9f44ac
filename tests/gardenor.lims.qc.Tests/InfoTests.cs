/*
 * Exercises the QC info pages over HTTP. Each test posts the create or edit modal form as admin
 * and checks the JSON or HTML answer. It then reads the stored QCInfo back by lot number through a
 * fresh qcDbContext. Lot numbers differ between tests because they all share one fixture and
 * database.
 */
using System.Text.RegularExpressions;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.QC.Info;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.qc.Tests
{
    public class InfoTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public InfoTests(QcApplication app)
        {
            App = app;
        }

        /// <summary>
        /// Builds the modal's form, where an empty Id means create. Level ids above 3 are sent with
        /// result type 2 and the others with result type 1. This matches the levels test, where
        /// type 1 lists Level 1 to 3 and type 2 lists Negative and Positive, and level 5 is shown
        /// as Positive.
        /// </summary>
        private static FormUrlEncodedContent Form(string name, string lot, int levelId, int departmentId, string id = null) => new(new Dictionary<string, string>
        {
            ["Id"] = id ?? "",
            ["Level.QCResultTypeId"] = levelId > 3 ? "2" : "1",
            ["Info.QCName"] = name,
            ["Info.QCManufacturer"] = "Bio-Rad",
            ["Info.QCLotNumber"] = lot,
            ["Info.QCLevelId"] = levelId.ToString(),
            ["Info.LabDepartmentId"] = departmentId.ToString(),
            ["Info.QCIdentifier"] = "ID-" + lot,
            ["Info.ExpiryDate"] = "2027-03-31"
        });

        private QCInfo Stored(string lot)
        {
            using var scope = App.Services.CreateScope();
            // SingleOrDefault gives null when the lot was never stored, which the failure and
            // rename checks rely on. It would throw if a lot were stored twice.
            return scope.ServiceProvider.GetRequiredService<qcDbContext>().QCInfos.SingleOrDefault(x => x.QCLotNumber == lot);
        }

        [Fact]
        public async Task Create_stores_the_info_and_answers_success()
        {
            var client = await App.SignInAsync("admin");
            var answer = await (await client.PostAsync("/Info/CreateModal/Index", Form("Lyphochek", "C-100", 2, 1))).Content.ReadAsStringAsync();

            Assert.Contains("\"success\":true", answer);
            Assert.Contains("QC info saved successfully.", answer);
            var info = Stored("C-100");
            Assert.Equal(("Lyphochek", "Bio-Rad", 2, 1, "ID-C-100", new DateTime(2027, 3, 31)), (info.Name, info.QCManufacturer, info.QCLevelId, info.LabDepartmentId, info.QCIdentifier, info.ExpiryDate));
        }

        [Fact]
        public async Task Create_without_name_or_lot_answers_the_messages_and_stores_nothing()
        {
            var client = await App.SignInAsync("admin");
            var page = await (await client.PostAsync("/Info/CreateModal/Index", Form("", "C-200", 1, 1))).Content.ReadAsStringAsync();
            Assert.Contains("The QCName field is required.", page);
            Assert.Null(Stored("C-200"));

            // With the lot left empty, the absence check has to go by name instead of by lot.
            page = await (await client.PostAsync("/Info/CreateModal/Index", Form("Unnamed lot", "", 1, 1))).Content.ReadAsStringAsync();
            Assert.Contains("The QCLotNumber field is required.", page);
            using var scope = App.Services.CreateScope();
            Assert.DoesNotContain(scope.ServiceProvider.GetRequiredService<qcDbContext>().QCInfos, x => x.Name == "Unnamed lot");
        }

        [Fact]
        public async Task List_shows_the_stored_infos_with_level_and_department_and_filters_by_department()
        {
            var client = await App.SignInAsync("admin");
            await client.PostAsync("/Info/CreateModal/Index", Form("Liquichek", "L-300", 3, 1));
            await client.PostAsync("/Info/CreateModal/Index", Form("HIV control", "L-301", 5, 3));

            var all = await client.GetStringAsync("/Info/Index");
            // Department 1 is listed as Chemistry and department 3 as Immunology, and the expiry
            // date appears as yyyy-MM-dd. The \s* lets whitespace sit between the cells.
            Assert.Matches("<td>Liquichek</td>\\s*<td>Bio-Rad</td>\\s*<td>L-300</td>\\s*<td>Level 3</td>\\s*<td>Chemistry</td>\\s*<td>ID-L-300</td>\\s*<td>2027-03-31</td>", all);
            Assert.Matches("<td>L-301</td>\\s*<td>Positive</td>\\s*<td>Immunology</td>", all);

            // The LabDepartmentId query parameter narrows the list to that department.
            var immunology = await client.GetStringAsync("/Info/Index?LabDepartmentId=3");
            Assert.Contains("L-301", immunology);
            Assert.DoesNotContain("L-300", immunology);
        }

        [Fact]
        public async Task Edit_opens_with_the_values_and_stores_the_changes()
        {
            var client = await App.SignInAsync("admin");
            await client.PostAsync("/Info/CreateModal/Index", Form("Immunoassay Plus", "E-400", 1, 2));
            var id = Stored("E-400").Id.ToString();

            var modal = await client.GetStringAsync("/Info/EditModal/Index?id=" + id);
            Assert.Contains("value=\"E-400\"", modal);
            Assert.Contains("<option selected=\"selected\" value=\"1\">Level 1</option>", modal);

            // Posting with the existing Id edits that info, so the new lot E-401 keeps the same Id
            // and E-400 no longer exists.
            var answer = await (await client.PostAsync("/Info/EditModal/Index", Form("Immunoassay Plus", "E-401", 2, 2, id))).Content.ReadAsStringAsync();
            Assert.Contains("\"success\":true", answer);
            Assert.Null(Stored("E-400"));
            Assert.Equal((id, 2), (Stored("E-401").Id.ToString(), Stored("E-401").QCLevelId));
        }

        [Fact]
        public async Task Levels_of_a_result_type_are_listed_for_both_modals()
        {
            var client = await App.SignInAsync("admin");
            foreach (var page in new[] { "CreateModal", "EditModal" })
            {
                // Both modals serve the Levels handler, where id is the result type.
                Assert.Equal(new[] { "Level 1", "Level 2", "Level 3" }, Texts(await client.GetStringAsync($"/Info/{page}/Index?handler=Levels&id=1")));
                Assert.Equal(new[] { "Negative", "Positive" }, Texts(await client.GetStringAsync($"/Info/{page}/Index?handler=Levels&id=2")));
            }
        }

        /// <summary>
        /// Pulls every text value out of the JSON answer, in order, by pattern rather than by
        /// parsing.
        /// </summary>
        private static string[] Texts(string json) => Regex.Matches(json, "\"text\":\"([^\"]+)\"").Select(x => x.Groups[1].Value).ToArray();
    }
}
