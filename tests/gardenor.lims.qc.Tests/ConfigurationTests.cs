/*
 * Drives the QC configuration pages end to end over HTTP against the shared QcApplication fixture.
 * Each test seeds a QC info and a settings template through their application services and signs
 * in as admin. It then posts url-encoded forms to the create or edit page and checks either the
 * rendered HTML or the rows read back from qcDbContext. Every test seeds its own lot number and
 * looks rows up by it, because all tests of the class share one application and one database.
 */
using System.Text.Json;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.QC.Info;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Settings;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.qc.Tests
{
    public class ConfigurationTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public ConfigurationTests(QcApplication app)
        {
            App = app;
        }

        /// <summary>
        /// Opens a fresh scope, and so a fresh qcDbContext, for every read, so the query sees what
        /// the pages committed rather than entities tracked by an earlier context. The delegate
        /// must materialise its result, since the context is disposed when the scope ends.
        /// </summary>
        private T Db<T>(Func<qcDbContext, T> query)
        {
            using var scope = App.Services.CreateScope();
            return query(scope.ServiceProvider.GetRequiredService<qcDbContext>());
        }

        /// <summary>
        /// A QC info (Level 2) of the lot and a template named after it, through their services.
        /// </summary>
        private async Task<(Guid Info, Guid Template)> SeedAsync(string lot, int department = 1)
        {
            using var scope = App.Services.CreateScope();
            await scope.ServiceProvider.GetRequiredService<IQCInfoAppService>().AddInfoAsync(new CreateUpdateQCInfoDto { QCName = "Control " + lot, QCLotNumber = lot, QCLevelId = 2, LabDepartmentId = department });
            var template = await scope.ServiceProvider.GetRequiredService<IQCSettingsTemplateAppService>().UpdateSettingsTemplate(new SettingsTemplateDto { Name = "Template " + lot });
            // The info's Id is read back by lot with First, so seeding one lot twice, as the
            // lot-number test does, still yields an Id. The template Id comes straight from the
            // service's answer.
            return (Db(db => db.QCInfos.First(x => x.QCLotNumber == lot).Id), template.Id);
        }

        /// <summary>
        /// The fields are sent exactly as written, with no URL encoding, so every value put into
        /// them must already be URL-safe, as Guids, numbers and plain words are.
        /// </summary>
        private static StringContent Form(string fields) => new StringContent(fields, null, "application/x-www-form-urlencoded");

        private static Task<HttpResponseMessage> CreateAsync(HttpClient client, string info, Guid template)
        {
            var dto = "&QCConfigurationDto";
            // The template Id is a top-level field, while the rest bind to QCConfigurationDto. The
            // fixed values are test 2, instrument 3, mean 5.5 and SD 0.25, which the pages show as
            // Creatinine and Sysmex XN-550. The answer is JSON carrying the new id.
            return client.PostAsync("/Configuration/CreateConfiguration/Index", Form($"qcSettingsTemplateId={template}{dto}.QCInfoId={info}{dto}.TestId=2{dto}.InstrumentId=3{dto}.AssignedMean=5.5{dto}.AssignedSD=0.25{dto}.Active=true"));
        }

        /// <summary>
        /// Creates a configuration of the lot, then edits it: a name, template lot+"B", the row's SD 0.3, a Cobas c311 row.
        /// </summary>
        private async Task<(HttpClient Client, Guid Id, Guid Other, HttpResponseMessage Edit)> CreateAndEditAsync(string lot)
        {
            var (info, template) = await SeedAsync(lot);
            var (_, other) = await SeedAsync(lot + "B");
            var client = await App.SignInAsync("admin");
            var id = await IdAsync(await CreateAsync(client, info.ToString(), template));
            // Creation leaves exactly one row. Its Id is posted back as row [0] so the edit
            // changes that row in place, while row [1] has no Id and is added.
            var row = Db(db => db.QCIndividualConfigurations.Single(x => x.QCConfigurationId == id).Id);
            var rows = "&ConfigurationDto.IndividualConfigurations";
            // No Name was posted on create, so the rename starts from an empty name. The template
            // switches to the one seeded for lot+"B".
            return (client, id, other, await client.PostAsync("/Configuration/EditConfiguration/Index?Id=" + id, Form($"ConfigurationDto.Name=Renamed&ConfigurationDto.TestId=2&ConfigurationDto.QCSettingsTemplateId={other}"
                + $"{rows}[0].Id={row}{rows}[0].InstrumentId=3{rows}[0].AssignedMean=5.5{rows}[0].AssignedSD=0.3{rows}[0].Active=true"
                + $"{rows}[1].InstrumentId=1{rows}[1].AssignedMean=7{rows}[1].AssignedSD=0.5{rows}[1].Active=false")));
        }

        private static async Task<Guid> IdAsync(HttpResponseMessage response) => JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement.GetProperty("id").GetGuid();

        [Fact]
        public async Task List_shows_a_stored_configuration_with_names_and_links()
        {
            var (info, template) = await SeedAsync("L-LIST");
            var client = await App.SignInAsync("admin");
            var id = await IdAsync(await CreateAsync(client, info.ToString(), template));

            var html = await client.GetStringAsync("/Configuration/Index");

            // The list row must carry the info's name, lot and level, the test name, the row's
            // instrument, mean and SD, the template name, and edit and logs links holding the id.
            Assert.All(new[] { "<td>Control L-LIST</td><td>L-LIST</td><td>Level 2</td><td>Creatinine</td>", "<div>Sysmex XN-550</div>", "<div>5.5</div>", "<div>0.25</div>",
                "<td>Template L-LIST</td>", "/Configuration/EditConfiguration/Index?Id=" + id, "/Configuration/Logs/Index?Id=" + id }, x => Assert.Contains(x, html));
        }

        [Fact]
        public async Task Create_stores_the_configuration_and_its_first_row()
        {
            var (_, template) = await SeedAsync("L-CREATE");
            var client = await App.SignInAsync("admin");
            // The QCInfo handler finds the info by department and lot and answers JSON with its
            // id, name and level text. That id is then posted as QCInfoId.
            var info = JsonDocument.Parse(await client.GetStringAsync("/Configuration/CreateConfiguration/Index?handler=QCInfo&labDepartmentId=1&lotNumber=L-CREATE")).RootElement;
            Assert.Equal(("Control L-CREATE", "Level 2"), (info.GetProperty("name").GetString(), info.GetProperty("level").GetString()));

            var id = await IdAsync(await CreateAsync(client, info.GetProperty("id").GetString(), template));

            var c = Db(db => db.QCConfigurations.Include(x => x.IndividualConfigurations).Single(x => x.Id == id));
            var row = Assert.Single(c.IndividualConfigurations);
            Assert.Equal((info.GetProperty("id").GetGuid(), 2, template, true, 3, 5.5, 0.25, true), (c.QCInfoId, c.TestId, c.QCSettingsTemplateId.Value, c.Active, row.InstrumentId, row.AssignedMean, row.AssignedSD, row.Active));
        }

        [Fact]
        public async Task Create_without_a_lot_shows_its_message_and_stores_nothing()
        {
            var (_, template) = await SeedAsync("L-NOLOT");
            var count = Db(db => db.QCConfigurations.Count());

            // An empty QCInfoId makes the page re-render with the field's validation message
            // instead of answering JSON. The configuration count taken before the post must stay
            // the same.
            var html = await (await CreateAsync(await App.SignInAsync("admin"), "", template)).Content.ReadAsStringAsync();

            Assert.Contains("field-validation-error\" data-valmsg-for=\"QCConfigurationDto.QCInfoId\" data-valmsg-replace=\"false\">Select a QC lot number<", html);
            Assert.Equal(count, Db(db => db.QCConfigurations.Count()));
        }

        [Fact]
        public async Task Edit_stores_name_template_an_added_and_a_changed_row()
        {
            var (client, id, other, response) = await CreateAndEditAsync("L-EDIT");

            Assert.Equal("/Configuration", response.Headers.Location.ToString());
            // After the redirect, the reloaded form shows SD 0.3 at index [1], not at [0] where it
            // was posted, so the form orders rows differently from the post, here with the added
            // instrument-1 row first.
            Assert.Contains("name=\"ConfigurationDto.IndividualConfigurations[1].AssignedSD\" value=\"0.3\"", await client.GetStringAsync("/Configuration/EditConfiguration/Index?Id=" + id));
            var c = Db(db => db.QCConfigurations.Include(x => x.IndividualConfigurations).Single(x => x.Id == id));
            Assert.Equal(("Renamed", other), (c.Name, c.QCSettingsTemplateId.Value));
            // Ordered by instrument, the stored rows are the added Cobas c311 row (mean 7, SD 0.5,
            // inactive) and the changed instrument-3 row with SD 0.3.
            Assert.Equal(new[] { (1, 7.0, 0.5, false), (3, 5.5, 0.3, true) }, c.IndividualConfigurations.OrderBy(x => x.InstrumentId).Select(x => (x.InstrumentId, x.AssignedMean, x.AssignedSD, x.Active)));
        }

        [Fact]
        public async Task Logs_page_lists_creation_and_edit_with_the_user_newest_first()
        {
            var (client, id, _, _) = await CreateAndEditAsync("L-LOGS");

            var html = await client.GetStringAsync("/Configuration/Logs/Index?Id=" + id);

            var changed = html.IndexOf("<td>admin</td><td>Changed: name  -&gt; Renamed; settings template Template L-LOGS -&gt; Template L-LOGSB; instrument Sysmex XN-550 SD 0.25 -&gt; 0.3; instrument Cobas c311 added: mean 7, SD 0.5, active False</td>");
            var created = html.IndexOf("<td>admin</td><td>Created: test Creatinine, instrument Sysmex XN-550, mean 5.5, SD 0.25, active True</td>");
            // IndexOf gives -1 for a missing entry, so InRange(changed, 0, created) requires both
            // entries to be found and the edit entry to come before the creation entry. The double
            // space in "name  -&gt;" is the empty original name, and the arrows arrive
            // HTML-encoded.
            Assert.InRange(changed, 0, created);
        }

        [Fact]
        public async Task Lot_numbers_are_those_of_the_department_each_once()
        {
            // L-DEPT2 is seeded twice in department 2 and L-DEPT3 once in department 3. The Lots
            // handler for department 2 must therefore list L-DEPT2 once and leave out the other
            // department's lot.
            await SeedAsync("L-DEPT2", 2);
            await SeedAsync("L-DEPT2", 2);
            await SeedAsync("L-DEPT3", 3);

            var lots = JsonSerializer.Deserialize<string[]>(await (await App.SignInAsync("admin")).GetStringAsync("/Configuration/CreateConfiguration/Index?handler=Lots&id=2"));

            // Only lots starting with L-DEPT are compared, so lots stored by other tests do not
            // affect the result.
            Assert.Equal(new[] { "L-DEPT2" }, lots.Where(x => x.StartsWith("L-DEPT")));
        }
    }
}
