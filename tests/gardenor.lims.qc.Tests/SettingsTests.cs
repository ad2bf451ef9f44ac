/*
 * Tests the settings-template pages and their helpers. Templates are saved by posting the form to
 * the Update handler and read back by name, with their rules, through a fresh qcDbContext.
 * Listing, default marking and deletion go through the Index page's handlers. The rule-string
 * validator, the private pager method and ParseRules are called directly.
 */
using System.Reflection;
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.QC.SettingsTemplate;
using gardenor.lims.qc.Web.Pages.Settings.CreateSettingsTemplate;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.qc.Tests
{
    public class SettingsTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public SettingsTests(QcApplication app)
        {
            App = app;
        }

        private async Task<QCSettingsTemplate> SaveAsync(HttpClient client, string name, string rules = null, bool isDefault = false, Guid? id = null)
        {
            // An empty Id creates a template and a given Id edits it. Rules is left out of the
            // form when null rather than sent empty.
            var fields = new Dictionary<string, string> { ["Id"] = id?.ToString() ?? "", ["Name"] = name, ["ActiveAnalyticalRunHours"] = "24", ["IsDefault"] = isDefault.ToString(), ["ActiveStatus"] = "true" };
            if (rules != null)
            {
                fields["Rules"] = rules;
            }
            (await client.PostAsync("/Settings/CreateSettingsTemplate/Index?handler=Update", new FormUrlEncodedContent(fields))).EnsureSuccessStatusCode();
            // The saved template is looked up by name, so a renamed template is found under its
            // new name. Each test uses names of its own.
            return await FindAsync(name);
        }

        private async Task<QCSettingsTemplate> FindAsync(string name)
        {
            using var scope = App.Services.CreateScope();
            // FirstOrDefault gives null once a name is gone, which the edit and delete tests
            // check.
            return await scope.ServiceProvider.GetRequiredService<qcDbContext>().QCSettingsTemplates.Include(x => x.QCSettingsTemplateRules).FirstOrDefaultAsync(x => x.Name == name);
        }

        [Fact]
        public async Task List_pages_show_the_templates_newest_first()
        {
            var client = await App.SignInAsync("admin");
            foreach (var name in new[] { "Paged A", "Paged B", "Paged C" })
            {
                await SaveAsync(client, name);
            }
            var first = await client.GetStringAsync("/Settings/Index");
            var second = await client.GetStringAsync("/Settings/Index?CurrentPage=2");
            // Of the three templates saved in order A, B, C, the newest two, C and B, are on page
            // 1 and A is on page 2, where C does not appear again.
            Assert.Contains("Paged C", first);
            Assert.Contains("Paged B", first);
            Assert.Contains("Paged A", second);
            Assert.DoesNotContain("Paged C", second);
        }

        [Fact]
        public async Task Create_stores_every_rule_with_its_status()
        {
            var template = await SaveAsync(await App.SignInAsync("admin"), "Created", "22,11");
            Assert.Equal("admin", template.CreatorUserName);
            Assert.Null(template.LastModificationTime);
            // "22,11" gives rule 2 rejection and rule 1 warning, and rules 3 to 6 are stored as
            // inactive. The creator is recorded, and the modification time stays null until an
            // edit.
            Assert.Equal(new[] { RuleStatusEnum.Warning, RuleStatusEnum.Rejection, RuleStatusEnum.Inactive, RuleStatusEnum.Inactive, RuleStatusEnum.Inactive, RuleStatusEnum.Inactive },
                template.QCSettingsTemplateRules.OrderBy(x => x.QCRuleId).Select(x => x.RuleStatus));
        }

        [Fact]
        public async Task Edit_opens_with_the_template_and_saves_the_changes()
        {
            var client = await App.SignInAsync("admin");
            var template = await SaveAsync(client, "To edit", "32");
            var form = await client.GetStringAsync($"/Settings/CreateSettingsTemplate/Index?id={template.Id}");
            Assert.Contains($"value=\"{template.Id}\"", form);
            // The form shows rule 3 checked as Rejection, from the stored "32".
            Assert.Contains("name=\"rule3\" value=\"Rejection\" checked=\"checked\"", form);

            var edited = await SaveAsync(client, "Edited", "41", id: template.Id);
            Assert.Equal(template.Id, edited.Id);
            Assert.NotNull(edited.LastModificationTime);
            // The edit replaces the rules instead of merging them: rule 3, absent from "41", drops
            // to inactive and rule 4 becomes a warning, while the Id stays the same.
            Assert.Equal(RuleStatusEnum.Inactive, edited.QCSettingsTemplateRules.Single(x => x.QCRuleId == 3).RuleStatus);
            Assert.Equal(RuleStatusEnum.Warning, edited.QCSettingsTemplateRules.Single(x => x.QCRuleId == 4).RuleStatus);
            Assert.Null(await FindAsync("To edit"));
        }

        [Fact]
        public async Task Mark_as_default_leaves_one_default()
        {
            var client = await App.SignInAsync("admin");
            var first = await SaveAsync(client, "Default 1", isDefault: true);
            await SaveAsync(client, "Default 2", isDefault: true);
            // Saving a second default clears the flag on the first, leaving one default.
            Assert.False((await FindAsync("Default 1")).IsDefault);

            (await client.PostAsync("/Settings/Index?handler=MarkAsDefault", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = first.Id.ToString() }))).EnsureSuccessStatusCode();
            // MarkAsDefault moves the flag back by id and again clears it on the other template.
            Assert.True((await FindAsync("Default 1")).IsDefault);
            Assert.False((await FindAsync("Default 2")).IsDefault);
        }

        [Fact]
        public async Task Delete_removes_the_template()
        {
            var client = await App.SignInAsync("admin");
            var template = await SaveAsync(client, "To delete", "11");
            (await client.PostAsync("/Settings/Index?handler=Delete", new FormUrlEncodedContent(new Dictionary<string, string> { ["id"] = template.Id.ToString() }))).EnsureSuccessStatusCode();
            Assert.Null(await FindAsync("To delete"));
            // The list no longer shows the deleted name.
            Assert.DoesNotContain("To delete", await client.GetStringAsync("/Settings/Index"));
        }

        [Fact]
        public void ValidateOneOrMoreIsTrue_passes_null_and_a_value_above_5()
        {
            var attribute = new ValidateOneOrMoreIsTrueAttribute();
            // Null passes, "2,7" passes and "1,3" fails.
            Assert.True(attribute.IsValid(null));
            Assert.True(attribute.IsValid("2,7"));
            Assert.False(attribute.IsValid("1,3"));
        }

        [Theory]
        [InlineData(1, 1, 5)]
        [InlineData(5, 4, 7)]
        [InlineData(9, 7, 10)]
        [InlineData(10, 6, 10)]
        [InlineData(12, 6, 10)]
        public void Pager_shows_a_window_of_pages_around_the_current_one(int currentPage, int startPage, int endPage)
        {
            // The model is built with null dependencies, and its private ManagePagesDisplay is
            // called through reflection with 10 as its argument. Page 1 gives the window 1 to 5,
            // page 5 gives 4 to 7, page 9 gives 7 to 10, and pages 10 and 12 both give 6 to 10.
            var page = new gardenor.lims.qc.Web.Pages.Settings.IndexModel(null, null) { CurrentPage = currentPage };
            typeof(gardenor.lims.qc.Web.Pages.Settings.IndexModel).GetMethod("ManagePagesDisplay", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(page, new object[] { 10 });
            Assert.Equal(startPage, page.StartPage);
            Assert.Equal(endPage, page.EndPage);
        }

        [Fact]
        public void ParseRules_reads_each_rule_and_its_status()
        {
            // Each entry is a rule id followed by a status digit, 2 for rejection and 1 for
            // warning, read into a dictionary keyed by rule id. An empty string gives no entries.
            Assert.Equal(new Dictionary<int, RuleStatusEnum> { [2] = RuleStatusEnum.Rejection, [1] = RuleStatusEnum.Warning, [6] = RuleStatusEnum.Warning }, QCSettingsTemplateAppService.ParseRules("22,11,61"));
            Assert.Empty(QCSettingsTemplateAppService.ParseRules(""));
        }
    }
}
