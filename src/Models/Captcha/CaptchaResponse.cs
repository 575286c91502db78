/*
 * Deserialization target for a captcha verification reply; it maps the JSON "success" flag and the
 * "error-codes" list.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace GALREVAN.PortalModules.Login.Models.Captcha
{
    public class CaptchaResponse
    {
        [JsonProperty("success")]
        public bool Success { get; set; }

        [JsonProperty("error-codes")]
        public List<string> ErrorMessage { get; set; }
    }
}
