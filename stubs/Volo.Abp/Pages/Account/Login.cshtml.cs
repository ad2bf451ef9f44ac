// Stand-in for ABP's Volo.Abp.Account.Web: cookie sign-in against the users listed in configuration section "Users".
using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;
using Microsoft.Extensions.Configuration;

namespace Volo.Abp.Account;

public class LoginModel(IConfiguration configuration) : PageModel
{
    [BindProperty] public string UserName { get; set; }
    [BindProperty] public string Password { get; set; }
    [BindProperty(SupportsGet = true)] public string ReturnUrl { get; set; }
    public string Error { get; set; }

    public void OnGet() { }

    public async Task<IActionResult> OnPostAsync()
    {
        // Users come from configuration here rather than from ABP's Identity user store.
        var user = configuration.GetSection("Users").GetChildren().FirstOrDefault(u =>
            !string.IsNullOrEmpty(UserName) && u["UserName"] == UserName && u["Password"] is { } p && p == Password);
        if (user == null)
        {
            Error = "Invalid user name or password.";
            return Page();
        }
        var claims = new List<Claim> { new(ClaimTypes.Name, UserName) };
        claims.AddRange(user.GetSection("Permissions").GetChildren().Select(p => new Claim("permission", p.Value)));
        if (user["LabLocationId"] is { } lab) claims.Add(new Claim("LabLocationId", lab));
        await HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
            new ClaimsPrincipal(new ClaimsIdentity(claims, CookieAuthenticationDefaults.AuthenticationScheme)));
        return LocalRedirect(Url.IsLocalUrl(ReturnUrl) ? ReturnUrl : "/");
    }
}
