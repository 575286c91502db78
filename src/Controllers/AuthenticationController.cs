/*
 * Serves the login and logout routes for the current application. Login loads the portal setting
 * for the application id and defaults an empty return URL to the account homepage. It signs out,
 * then tries a password sign-in. On success it redirects locally to the return URL. On a failed
 * sign-in or any exception it redirects to the configured login page, using the same "returnUrl"
 * and "error" query keys that LoginViewComponent reads. Logout signs out and sends the user to the
 * site root.
 */
using System;
using System.Threading.Tasks;
using GALREVAN.PortalMVC.Controller;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using GALREVAN.Identity.Authentication;
using GALREVAN.Identity.Business;
using System.Web;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Identity;
using GALREVAN.PortalMng.Business;

namespace GALREVAN.PortalModules.Login.Controllers
{
    public class AuthenticationController : BaseMvcController
    {
        private readonly ISignInManager _signInManager;
        private readonly IUserService _userService;
        
        private readonly IIdentityEmail _emailIdentity;

        private readonly IPortalSettingService _portalSettingService;
        private readonly IApplicationService _applicationService;

        private readonly ILogger<AuthenticationController> _logger;

        public AuthenticationController(ISignInManager signInManager,
            IUserService userService,
            IIdentityEmail emailIdentity,
            IPortalSettingService portalSettingService,
            IApplicationService applicationService,
            ILogger<AuthenticationController> logger)
        {
            _portalSettingService = portalSettingService;
            _signInManager = signInManager;
            _userService = userService;
            _emailIdentity = emailIdentity;
            _applicationService = applicationService;
            _logger = logger;
        }

        [HttpPost]
        [Route("login")]
        public async Task<IActionResult> Login(Models.Authentication.LoginViewModel loginViewModel,
            string returnUrl = null)
        {
            
            var appId = GetApplicationId();
            
            // This call sits outside the try block, so a failure here is not caught, and the catch
            // block can rely on portalSetting being loaded.
            var portalSetting = await _portalSettingService.GetPortalSetting(appId);
            
            try
            {
                if (string.IsNullOrEmpty(returnUrl))
                {
                    // Url.Content resolves a "~/" homepage setting against the application's base
                    // path.
                    returnUrl = Url.Content(portalSetting.AccountHomepageUrl);
                }
                
                // The current session is signed out before every attempt, including attempts that
                // then fail.
                await _signInManager.SignOutAsync();
                var signIn = await _signInManager.PasswordSignInAsync(appId, loginViewModel.Username, loginViewModel.Password);
                if (signIn.Succeeded)
                {
                    // This still covers the case where the homepage setting itself produced an
                    // empty value.
                    if (string.IsNullOrEmpty(returnUrl))
                    {
                        returnUrl = "/";
                    }

                    // Leading slashes are trimmed and exactly one is added back, so
                    // "account/profile" becomes "/account/profile" and "//host/a" becomes
                    // "/host/a", which LocalRedirect accepts as local.
                    return LocalRedirect("/" + returnUrl.TrimStart('/'));
                }

                // The return URL and the error text are URL-encoded.
                var loginPageUrl = $"/{portalSetting.LoginPageUrl}?returnUrl={HttpUtility.UrlEncode(returnUrl)}&error={HttpUtility.UrlEncode("Tên đăng nhập hoặc mật khẩu không chính xác")}";
                // The login page gets the original or defaulted return URL back, so a later
                // successful attempt can still land there.
                return LocalRedirect(loginPageUrl);
            }
            catch(Exception exception)
            {
                // Only the exception is logged; the user sees a generic error text instead of its
                // details.
                _logger.LogError(exception, "");

                // returnUrl is either the request's value or the homepage default, depending on
                // whether the exception came before or after the defaulting step.
                var loginPageUrl = $"/{portalSetting.LoginPageUrl}?returnUrl={HttpUtility.UrlEncode(returnUrl)}&error={HttpUtility.UrlEncode("Lỗi không xác định")}";
                return LocalRedirect(loginPageUrl);
            }
        }

        /// <summary>
        /// There is no HTTP verb attribute here, so any method on this route signs the user out.
        /// </summary>
        [Route("logout")]
        public async Task<IActionResult> Logout()
        {
            await _signInManager.SignOutAsync();
            return Redirect("/");
        }
    }
}
