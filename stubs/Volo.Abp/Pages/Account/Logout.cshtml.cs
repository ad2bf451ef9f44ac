// Stand-in for ABP's Volo.Abp.Account.Web: signs the user out.
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.RazorPages;

namespace Volo.Abp.Account;

public class LogoutModel : PageModel
{
    public async Task<IActionResult> OnPostAsync()
    {
        await HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
        // Always goes to the root; ABP's honours ReturnUrl.
        return LocalRedirect("/");
    }

    public Task<IActionResult> OnGetAsync() => OnPostAsync();
}
