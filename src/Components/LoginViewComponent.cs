/*
 * Renders the login view. It reads "error" and "returnUrl" from the query string and runs the base
 * module processing on the given config. Those two values go into a LoginViewModel, which is shown
 * with the view path that GetViewPath picks from the processed module model and the "Login" /
 * "LoginDefault.cshtml" names.
 */
using Microsoft.AspNetCore.Mvc;
using GALREVAN.PortalModules.Base.Business;
using Weikio.PluginFramework.Abstractions;
using System;
using System.Threading.Tasks;
using GALREVAN.PortalMng.Business;
using Microsoft.AspNetCore.Http;
using GALREVAN.PortalModules.Base.Models;
using GALREVAN.PortalModules.Login.Models.Authentication;

namespace GALREVAN.PortalModules.Login.Components
{
    public class LoginViewComponent : BaseModuleComponent
    {
        public LoginViewComponent(IServiceProvider serviceProvider,
            IPluginCatalog pluginCatalog,
            IPortalSettingService portalSettingService)
            :base(serviceProvider, pluginCatalog, portalSettingService)
        {
        }
        public override async Task<IViewComponentResult> InvokeAsync(string moduleConfig)
        {
            // The query indexer returns an empty StringValues for a missing key, not an exception,
            // so a plain first visit with no error or return URL still renders.
            var errorMessage = HttpContext.Request.Query["error"];
            var returnUrl = HttpContext.Request.Query["returnUrl"];

            // The processed module model is used here only to choose the view path.
            var moduleViewModel = await Process(moduleConfig);
            
            var dataViewModel = new LoginViewModel
            {
                ErrorMessage = errorMessage,
                ReturnUrl = returnUrl
            };

            var pathView = GetViewPath(moduleViewModel, "Login", "LoginDefault.cshtml");
            return View(pathView, dataViewModel);
        }
    }
}
