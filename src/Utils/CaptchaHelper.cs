/*
 * Verifies a captcha token with a blocking GET to the configured verify URL, or to the reCAPTCHA
 * siteverify endpoint when none is set. It sends the configured secret and the client's response
 * token, then deserializes the JSON reply into a CaptchaResponse.
 */
using System;
using System.Net;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using GALREVAN.PortalModules.Login.Models.Captcha;

namespace GALREVAN.PortalModules.Login.Utils
{
    public static class CaptchaHelper
    {
        [Obsolete("Obsolete")]
        public static CaptchaResponse ValidateCaptcha(string response, IConfiguration configuration)
        {
            var secret = configuration["Captcha:SecretKey"];
            // WebClient blocks the calling thread and throws a WebException on a failed request,
            // so callers get an exception rather than a response with Success false.
            using var client = new WebClient();
            var jsonResult = client.DownloadString($"{configuration["Captcha:VerifyUrl"] ?? "https://www.google.com/recaptcha/api/siteverify"}?secret={secret}&response={response}");
            return JsonConvert.DeserializeObject<CaptchaResponse>(jsonResult);
        }
    }
}
