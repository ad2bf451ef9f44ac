using System.Net;
using System.Text.RegularExpressions;
using gardenor.lims.qc.GlabProxy;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.DependencyInjection;

namespace gardenor.lims.qc.Tests
{
    /// <summary>
    /// The program as its start joins it, on a database of its own, calling the lab-system
    /// stand-in in memory.
    /// </summary>
    public class QcApplication : WebApplicationFactory<Program>
    {
        private readonly WebApplicationFactory<Glab.Program> Glab = new WebApplicationFactory<Glab.Program>();
        private readonly string DbPath = Path.Combine(Path.GetTempPath(), $"qc-tests-{Guid.NewGuid():N}.db");

        protected override void ConfigureWebHost(IWebHostBuilder builder)
        {
            builder.UseSetting("ConnectionStrings:Default", $"Data Source={DbPath};Pooling=false");
            builder.UseSetting("qc:qc_Settings_ResultCount", "2");
            builder.ConfigureServices(services => services.AddHttpClient<IConfiguredGlabProxy, ConfiguredGlabProxy>()
                .ConfigurePrimaryHttpMessageHandler(() => Glab.Server.CreateHandler()));
        }

        /// <summary>
        /// A client signed in as the user (anonymous when userName is null), with the antiforgery
        /// token that the layout carries set as the header that the pages' scripts send.
        /// </summary>
        public async Task<HttpClient> SignInAsync(string userName, string password = null)
        {
            var client = CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });
            if (userName != null)
            {
                var login = await client.PostAsync("/Account/Login", new FormUrlEncodedContent(new Dictionary<string, string>
                {
                    ["UserName"] = userName,
                    ["Password"] = password ?? userName + "123",
                    ["__RequestVerificationToken"] = Token(await client.GetStringAsync("/Account/Login"))
                }));
                Assert.Equal(HttpStatusCode.Redirect, login.StatusCode);
            }
            client.DefaultRequestHeaders.Add("RequestVerificationToken", Token(await client.GetStringAsync("/")));
            return client;
        }

        public static string Token(string html) => Regex.Match(html, "name=\"__RequestVerificationToken\" type=\"hidden\" value=\"([^\"]+)\"").Groups[1].Value;

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            Glab.Dispose();
            File.Delete(DbPath);
        }
    }
}
