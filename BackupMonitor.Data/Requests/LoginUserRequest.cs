/*
 * Login form in which email and password are both required, the email must be address-shaped, and
 * each field has a display name for labels.
 */
using System.ComponentModel.DataAnnotations;

namespace BackupMonitor.Data.Requests
{
    public class LoginUserRequest
    {
        [Required, EmailAddress, Display(Name = "E-pošta")]
        public required string Email { get; set; }

        [Required, DataType(DataType.Password), Display(Name = "Lozinka")]
        public required string Password { get; set; }
    }
}
