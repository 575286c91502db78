// Plays the portal's part: registers the stand-in services and loads the Login module.
using GALREVAN.Identity.Authentication;
using GALREVAN.Identity.Business;
using GALREVAN.PortalMng.Business;
using Microsoft.AspNetCore.Authentication.Cookies;
using Microsoft.AspNetCore.Mvc;
using Weikio.PluginFramework.Abstractions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
builder.Services.AddHttpContextAccessor();
// The cookie scheme registered here is the one the sign-in manager names when it signs in or out,
// and as the default it is what UseAuthentication reads to fill User on later requests.
builder.Services.AddAuthentication(CookieAuthenticationDefaults.AuthenticationScheme).AddCookie();
builder.Services.AddScoped<ISignInManager, SignInManager>();
builder.Services.AddScoped<IUserService, UserService>();
builder.Services.AddScoped<IIdentityEmail, IdentityEmail>();
builder.Services.AddScoped<IPortalSettingService, PortalSettingService>();
builder.Services.AddScoped<IApplicationService, ApplicationService>();
builder.Services.AddSingleton<IPluginCatalog, PluginCatalog>();

var app = builder.Build();
app.UseAuthentication();
app.MapControllers();
app.Run();

public class AccountController : Controller
{
    [HttpGet("account/login")]
    public IActionResult Login() => ViewComponent("Login", new { moduleConfig = "{}" });

    [HttpGet("account")]
    public string Index() => $"{User.Identity?.Name}";
}
