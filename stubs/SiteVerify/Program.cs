// Stand-in for the reCAPTCHA siteverify service: checks the secret against its own
// Captcha:SecretKey and accepts each response once.
using System.Collections.Concurrent;

var app = WebApplication.Create(args);
var seen = new ConcurrentDictionary<string, bool>();

app.MapGet("/recaptcha/api/siteverify", (string secret, string response) =>
{
    var error = secret != app.Configuration["Captcha:SecretKey"] ? "invalid-input-secret"
        : string.IsNullOrEmpty(response) ? "missing-input-response"
        : !seen.TryAdd(response, true) ? "timeout-or-duplicate"
        : null;
    return new Dictionary<string, object>
    {
        ["success"] = error == null,
        ["error-codes"] = error == null ? new string[0] : new[] { error }
    };
});

app.Run();
