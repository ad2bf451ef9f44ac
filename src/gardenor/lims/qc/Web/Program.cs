/*
 * Builds and runs the web app. It registers Razor Pages, the ABP services, a SQLite qcDbContext, a
 * typed Glab HttpClient, ControlRuleManager and the menu contributor, then every application
 * service. At startup it creates the database if missing, then sets up static files, page assets,
 * authentication, authorization and pages in that order.
 */
using gardenor.lims.qc.EntityFrameworkCore;
using gardenor.lims.qc.GlabProxy;
using gardenor.lims.qc.Review;
using gardenor.lims.qc.Web.Menus;
using Microsoft.AspNetCore.StaticFiles;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.FileProviders;
using Volo.Abp;
using Volo.Abp.Application.Services;
using Volo.Abp.UI.Navigation;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddRazorPages().AddViewLocalization();
builder.Services.AddAbpStandIns();
builder.Services.AddDbContext<qcDbContext>(options => options.UseSqlite(builder.Configuration.GetConnectionString("Default")));
// The base address is read when a client is created; a missing Glab:BaseAddress makes new Uri
// throw at that point.
builder.Services.AddHttpClient<IConfiguredGlabProxy, ConfiguredGlabProxy>(client => client.BaseAddress = new Uri(builder.Configuration["Glab:BaseAddress"]));
builder.Services.AddScoped<ControlRuleManager>();
builder.Services.AddTransient<IMenuContributor, qcMenuContributor>();
// Every application service is registered by the service interfaces it implements.
foreach (var type in typeof(qcDbContext).Assembly.GetTypes().Where(x => x.IsClass && !x.IsAbstract && typeof(IApplicationService).IsAssignableFrom(x)))
{
    // Only interfaces that extend IApplicationService are registered, so ReviewAppService resolves
    // as IReviewAppService and the marker itself is skipped.
    foreach (var service in type.GetInterfaces().Where(x => x != typeof(IApplicationService) && typeof(IApplicationService).IsAssignableFrom(x)))
    {
        builder.Services.AddScoped(service, type);
    }
}

var app = builder.Build();
using (var scope = app.Services.CreateScope())
{
    // EnsureCreated builds the schema only when the database does not exist and never alters an
    // existing one.
    scope.ServiceProvider.GetRequiredService<qcDbContext>().Database.EnsureCreated();
}
app.UseStaticFiles();
// The pages' own scripts and styles sit beside their views and are served at /Pages/...
var pageAssets = new FileExtensionContentTypeProvider(new Dictionary<string, string> { [".js"] = "text/javascript", [".css"] = "text/css" });
app.UseStaticFiles(new StaticFileOptions
{
    FileProvider = new PhysicalFileProvider(Path.Combine(app.Environment.ContentRootPath, "Pages")),
    RequestPath = "/Pages",
    ContentTypeProvider = pageAssets
});
app.UseRouting();
// Authentication must precede authorization so the cookie user is known when policies run.
app.UseAuthentication();
app.UseAuthorization();
app.MapRazorPages();
app.Run();

public partial class Program
{
}
