/*
 * Form model for entering a new email twice; validation requires both fields and fails with the
 * Compare message unless ConfirmEmail equals Email exactly.
 */
using System.ComponentModel.DataAnnotations;

namespace GALREVAN.PortalModules.Login.Models.Authentication
{
    public class ChangeEmailModel
    {
        [Required]
        [DataType(DataType.EmailAddress)]
        public string Email { get; set; }

        [Required]
        [DataType(DataType.EmailAddress)]
        [Compare(nameof(Email),
            ErrorMessage = "Email mới không trùng khớp!")]
        public string ConfirmEmail { get; set; }
    }
}
