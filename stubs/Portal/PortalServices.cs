// Stand-in for the portal's settings, application and sign-in services: settings and users
// come from the configuration section "Applications:{appId}", sign-in uses cookie authentication.
using System.Security.Claims;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Configuration;

namespace GALREVAN.PortalMng.Business
{
    public class PortalSetting
    {
        public string LoginPageUrl { get; set; }
        public string AccountHomepageUrl { get; set; }
    }

    public interface IPortalSettingService
    {
        Task<PortalSetting> GetPortalSetting(string appId);
    }

    public class PortalSettingService : IPortalSettingService
    {
        private readonly IConfiguration _configuration;

        public PortalSettingService(IConfiguration configuration)
        {
            _configuration = configuration;
        }

        public Task<PortalSetting> GetPortalSetting(string appId)
        {
            return Task.FromResult(_configuration.GetSection($"Applications:{appId}").Get<PortalSetting>());
        }
    }

    public interface IApplicationService
    {
    }

    public class ApplicationService : IApplicationService
    {
    }
}

namespace GALREVAN.Identity.Business
{
    public interface IUserService
    {
    }

    public class UserService : IUserService
    {
    }

    public interface IIdentityEmail
    {
    }

    public class IdentityEmail : IIdentityEmail
    {
    }
}

namespace GALREVAN.Identity.Authentication
{
    public interface ISignInManager
    {
        Task SignOutAsync();
        Task<SignInResult> PasswordSignInAsync(string appId, string username, string password);
    }

    public class SignInManager : ISignInManager
    {
        private readonly IConfiguration _configuration;
        private readonly IHttpContextAccessor _httpContextAccessor;

        public SignInManager(IConfiguration configuration, IHttpContextAccessor httpContextAccessor)
        {
            _configuration = configuration;
            _httpContextAccessor = httpContextAccessor;
        }

        public Task SignOutAsync()
        {
            return _httpContextAccessor.HttpContext.SignOutAsync(CookieAuthenticationDefaults.AuthenticationScheme);
        }

        public async Task<SignInResult> PasswordSignInAsync(string appId, string username, string password)
        {
            if (password == null || password != _configuration[$"Applications:{appId}:Users:{username}"])
            {
                return SignInResult.Failed;
            }

            var identity = new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) },
                CookieAuthenticationDefaults.AuthenticationScheme);
            await _httpContextAccessor.HttpContext.SignInAsync(CookieAuthenticationDefaults.AuthenticationScheme,
                new ClaimsPrincipal(identity));
            return SignInResult.Success;
        }
    }
}
