// Stand-in for ABP's Volo.Abp.Authorization: permissions are "permission" claims, checked through policies named after them.
using System.Security.Claims;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Options;
using Volo.Abp.Authorization.Permissions;

namespace Volo.Abp.Authorization.Permissions
{
    using Microsoft.AspNetCore.Authorization;

    public class PermissionPolicyProvider(IOptions<AuthorizationOptions> options) : IAuthorizationPolicyProvider
    {
        public const string ClaimType = "permission";
        private readonly DefaultAuthorizationPolicyProvider _default = new(options);

        /// <summary>
        /// Any policy name without a registered policy becomes a permission claim check here; ABP
        /// checks permission grants through its permission store instead.
        /// </summary>
        public async Task<AuthorizationPolicy> GetPolicyAsync(string policyName) =>
            await _default.GetPolicyAsync(policyName)
            ?? new AuthorizationPolicyBuilder().RequireAuthenticatedUser().RequireClaim(ClaimType, policyName).Build();

        public Task<AuthorizationPolicy> GetDefaultPolicyAsync() => _default.GetDefaultPolicyAsync();
        public Task<AuthorizationPolicy> GetFallbackPolicyAsync() => _default.GetFallbackPolicyAsync();
    }
}

namespace Microsoft.AspNetCore.Authorization
{
    public static class AbpAuthorizationServiceExtensions
    {
        public static async Task<bool> IsGrantedAsync(this IAuthorizationService service, string name) =>
            (await service.AuthorizeAsync(new HttpContextAccessor().HttpContext?.User ?? new ClaimsPrincipal(new ClaimsIdentity()), name)).Succeeded;
    }
}
