// Stand-in for the portal's MVC and module base classes, which the portal hands to its plug-ins.
using System;
using System.Threading.Tasks;
using GALREVAN.PortalMng.Business;
using GALREVAN.PortalModules.Base.Models;
using Microsoft.AspNetCore.Mvc;
using Newtonsoft.Json;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.PortalMVC.Controller
{
    public abstract class BaseMvcController : Microsoft.AspNetCore.Mvc.Controller
    {
        // The portal tells its applications apart by the request's host name.
        protected string GetApplicationId() => Request.Host.Host;
    }
}

namespace GALREVAN.PortalModules.Base.Models
{
    public class ModuleViewModel
    {
        public string ViewName { get; set; }
    }
}

namespace GALREVAN.PortalModules.Base.Business
{
    public abstract class BaseModuleComponent : ViewComponent
    {
        protected BaseModuleComponent(IServiceProvider serviceProvider,
            IPluginCatalog pluginCatalog,
            IPortalSettingService portalSettingService)
        {
        }

        public abstract Task<IViewComponentResult> InvokeAsync(string moduleConfig);

        protected Task<ModuleViewModel> Process(string moduleConfig)
        {
            return Task.FromResult(JsonConvert.DeserializeObject<ModuleViewModel>(moduleConfig));
        }

        protected string GetViewPath(ModuleViewModel moduleViewModel, string folder, string defaultView)
        {
            return $"~/Views/{folder}/{moduleViewModel.ViewName ?? defaultView}";
        }
    }
}

namespace Weikio.PluginFramework.Abstractions
{
    /// <summary>
    /// This stub declares no members, while the Weikio Plugin Framework interface it imitates
    /// declares members for initializing a catalog and getting its plugins.
    /// </summary>
    public interface IPluginCatalog
    {
    }

    public class PluginCatalog : IPluginCatalog
    {
    }
}
