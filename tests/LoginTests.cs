/*
 * Drives the login and logout endpoints of the example host, which WebApplicationFactory starts in
 * memory, and separately checks the change-email model's validation and the captcha helper.
 * Clients are built with redirects off, so each request test reads the Location and Set-Cookie
 * headers of the first response instead of following them. Login posts share one helper with a
 * fixed username, and failure redirects come from another, so expected URLs are encoded the same
 * way each time. The captcha test points the helper at a local server started for that test to
 * capture what it sends.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using GALREVAN.Identity.Authentication;
using GALREVAN.PortalModules.Login.Models.Authentication;
using GALREVAN.PortalModules.Login.Utils;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Identity;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.AspNetCore.TestHost;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

public class LoginTests : IClassFixture<WebApplicationFactory<Program>>
{
    private readonly WebApplicationFactory<Program> _factory;

    public LoginTests(WebApplicationFactory<Program> factory)
    {
        _factory = factory;
    }

    /// <summary>
    /// Turning off automatic redirects keeps the 302 response, whose Location header every request
    /// test asserts on.
    /// </summary>
    private HttpClient Client(WebApplicationFactory<Program> factory = null) =>
        (factory ?? _factory).CreateClient(new WebApplicationFactoryClientOptions { AllowAutoRedirect = false });

    /// <summary>
    /// An empty returnUrl is posted rather than left out, and the first test expects that case to
    /// land on /account.
    /// </summary>
    private static Task<HttpResponseMessage> PostLogin(HttpClient client, string password, string returnUrl = "") =>
        client.PostAsync("/login", new FormUrlEncodedContent(new Dictionary<string, string>
        {
            ["Username"] = "an", ["Password"] = password, ["returnUrl"] = returnUrl
        }));

    /// <summary>
    /// HttpUtility.UrlEncode turns spaces into '+', so a message "a b" yields
    /// "/account/login?returnUrl=account&amp;error=a+b".
    /// </summary>
    private static string ErrorRedirect(string message) =>
        "/account/login?returnUrl=account&error=" + HttpUtility.UrlEncode(message);

    [Fact]
    public async Task Login_GoesToReturnUrlOrHomepage_AndSetsCookie()
    {
        var response = await PostLogin(Client(), "matkhau1");
        Assert.Equal("/account", response.Headers.Location?.OriginalString);
        // Only the cookie name and the start of its protected value are checked, which shows an
        // authentication cookie with content was issued.
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies=CfDJ"));

        response = await PostLogin(Client(), "matkhau1", "/account");
        Assert.Equal("/account", response.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task Login_WrongPassword_GoesBackWithMessage()
    {
        var response = await PostLogin(Client(), "sai");
        Assert.Equal(ErrorRedirect("Tên đăng nhập hoặc mật khẩu không chính xác"), response.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task Login_SignInThrows_GoesBackWithUnknownError()
    {
        // ConfigureTestServices runs after the host's own registrations, so this later
        // ISignInManager registration is the one resolved.
        var factory = _factory.WithWebHostBuilder(b => b.ConfigureTestServices(s =>
            s.AddScoped<ISignInManager, ThrowingSignInManager>()));
        var response = await PostLogin(Client(factory), "matkhau1");
        // A thrown exception must give the generic message, not the wrong-password one from the
        // previous test.
        Assert.Equal(ErrorRedirect("Lỗi không xác định"), response.Headers.Location?.OriginalString);
    }

    [Fact]
    public async Task Logout_GoesHome_AndClearsCookie()
    {
        var response = await Client().GetAsync("/logout");
        Assert.Equal("/", response.Headers.Location?.OriginalString);
        // An empty value for the cookie is how sign-out tells the browser to delete it; no cookie
        // is sent with this request.
        Assert.Contains(response.Headers.GetValues("Set-Cookie"), c => c.StartsWith(".AspNetCore.Cookies=;"));
    }

    [Fact]
    public async Task LoginPage_ShowsErrorAndReturnUrl()
    {
        var html = await Client().GetStringAsync("/account/login?returnUrl=account&error=Sai");
        Assert.Contains("<p>Sai</p>", html);
        // The returnUrl from the query must be carried into the form's value attribute so the next
        // post keeps it.
        Assert.Contains("value=\"account\"", html);
    }

    [Fact]
    public void ChangeEmail_ConfirmMustMatch()
    {
        var results = new List<ValidationResult>();
        var model = new ChangeEmailModel { Email = "a@b.vn", ConfirmEmail = "c@b.vn" };
        // Passing true validates all properties, so only the mismatch rule should fail here.
        Assert.False(Validator.TryValidateObject(model, new ValidationContext(model), results, true));
        Assert.Equal("Email mới không trùng khớp!", Assert.Single(results).ErrorMessage);

        model.ConfirmEmail = model.Email;
        // The results list still holds the earlier error; only the return value is checked on this
        // second pass.
        Assert.True(Validator.TryValidateObject(model, new ValidationContext(model), results, true));
    }

    [Fact]
    [Obsolete("Obsolete")]
    public async Task ValidateCaptcha_SendsSecretAndResponse_ReadsAnswer()
    {
        string query = null;
        var server = WebApplication.Create();
        // Port 0 lets the OS pick a free port; after StartAsync, Urls holds the address actually
        // bound, which becomes VerifyUrl.
        server.Urls.Add("http://127.0.0.1:0");
        server.MapGet("/verify", (HttpRequest request) =>
        {
            query = request.QueryString.Value;
            // The reply pairs success true with an error code, so the asserts show both fields are
            // read as given rather than one derived from the other.
            return Results.Text("{\"success\":true,\"error-codes\":[\"timeout-or-duplicate\"]}", "application/json");
        });
        await server.StartAsync();
        var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string>
        {
            ["Captcha:SecretKey"] = "bimat", ["Captcha:VerifyUrl"] = server.Urls.First() + "/verify"
        }).Build();

        var result = CaptchaHelper.ValidateCaptcha("traloi", configuration);
        await server.StopAsync();

        // The secret must come first, then the response, each as a plain query parameter.
        Assert.Equal("?secret=bimat&response=traloi", query);
        Assert.True(result.Success);
        Assert.Equal(new[] { "timeout-or-duplicate" }, result.ErrorMessage);
    }

    private class ThrowingSignInManager : ISignInManager
    {
        public Task SignOutAsync() => Task.CompletedTask;

        /// <summary>
        /// A throw expression in a non-async method throws at call time instead of returning a
        /// faulted task.
        /// </summary>
        public Task<SignInResult> PasswordSignInAsync(string appId, string username, string password) =>
            throw new InvalidOperationException();
    }
}
