/*
 * Checks sign-in and authorization: which main-menu entries each user sees, and that pages send
 * anonymous visitors to the login page and users without the permission to the access-denied page.
 * It also checks that a wrong password is refused and that the logout form's token signs the user
 * out.
 */
using System.Net;
using System.Text.RegularExpressions;

namespace gardenor.lims.qc.Tests
{
    public class MenuTests : IClassFixture<QcApplication>
    {
        private readonly QcApplication App;

        public MenuTests(QcApplication app)
        {
            App = app;
        }

        private async Task<string[]> MainMenuAsync(string userName)
        {
            var html = await (await App.SignInAsync(userName)).GetStringAsync("/");
            // Menu entries are read in page order from their data-menu attributes, so the
            // assertions below also fix the entries' order.
            return Regex.Matches(html, "data-menu=\"([^\"]+)\"").Select(x => x.Groups[1].Value).ToArray();
        }

        [Fact]
        public async Task Main_menu_shows_each_entry_to_the_users_holding_its_permission()
        {
            Assert.Equal(new[] { "qc.QCInfo", "qc.Configuration", "qc.Settings", "qc.QCReagent", "qc.QCResultSubmission", "qc.QCReview" }, await MainMenuAsync("admin"));
            Assert.Equal(new[] { "qc.QCInfo", "qc.QCReview" }, await MainMenuAsync("viewer"));
            // A null user name gives a client that is not signed in, and its page carries no menu
            // entries.
            Assert.Empty(await MainMenuAsync(null));
        }

        [Fact]
        public async Task Pages_refuse_anonymous_visitors_wrong_passwords_and_missing_permissions()
        {
            var anonymous = await App.SignInAsync(null);
            var page = await anonymous.GetAsync("/Info/Index");
            Assert.Equal(HttpStatusCode.Redirect, page.StatusCode);
            Assert.StartsWith("http://localhost/Account/Login", page.Headers.Location.ToString());
            Assert.StartsWith("http://localhost/Account/Login", (await anonymous.GetAsync("/Review/Index")).Headers.Location.ToString());

            var login = await anonymous.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["UserName"] = "admin",
                ["Password"] = "wrong",
                ["__RequestVerificationToken"] = QcApplication.Token(await anonymous.GetStringAsync("/Account/Login"))
            }));
            Assert.Contains("Invalid user name or password.", await login.Content.ReadAsStringAsync());

            var viewer = await App.SignInAsync("viewer");
            var denied = await viewer.GetAsync("/Configuration/Index");
            // The viewer is signed in but lacks the configuration and settings permissions, so
            // both pages redirect to AccessDenied rather than to the login.
            Assert.Contains("/Account/AccessDenied", denied.Headers.Location.ToString());
            Assert.Contains("/Account/AccessDenied", (await viewer.GetAsync("/Settings/Index")).Headers.Location.ToString());
        }

        [Fact]
        public async Task Sign_out_form_carries_its_token_and_signs_the_user_out()
        {
            var admin = await App.SignInAsync("admin");
            // Dropping the client's default RequestVerificationToken header leaves the hidden
            // field inside the logout form as the only token sent. The test thereby shows that the
            // form carries a working token.
            admin.DefaultRequestHeaders.Remove("RequestVerificationToken");
            // The lazy .*? with Singleline takes the logout form alone, from its tag to the first
            // closing </form>, even across line breaks.
            var form = Regex.Match(await admin.GetStringAsync("/Info/Index"), "<form[^>]*/Account/Logout.*?</form>", RegexOptions.Singleline).Value;
            var logout = await admin.PostAsync("/Account/Logout", new FormUrlEncodedContent(new Dictionary<string, string> { ["__RequestVerificationToken"] = QcApplication.Token(form) }));
            Assert.Equal(HttpStatusCode.Redirect, logout.StatusCode);
            // Once logged out, the same client is sent back to the login page.
            Assert.StartsWith("http://localhost/Account/Login", (await admin.GetAsync("/Info/Index")).Headers.Location.ToString());
        }
    }
}
