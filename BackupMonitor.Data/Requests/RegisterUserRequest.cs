/*
 * Sign-up form with a required email, password and confirmation, each carrying validation
 * attributes.
 */
using System.ComponentModel.DataAnnotations;

namespace BackupMonitor.Data.Requests
{
    public class RegisterUserRequest
    {
        [Required, EmailAddress, Display(Name = "E-pošta")]
        public required string Email { get; set; }

        [Required, DataType(DataType.Password), Display(Name = "Lozinka")]
        public required string Password { get; set; }

        /// <summary>
        /// Compare makes validation fail unless this value exactly matches Password.
        /// </summary>
        [Required, DataType(DataType.Password), Compare(nameof(Password))]
        [Display(Name = "Potvrdi lozinku")]
        public required string ConfirmPassword { get; set; }
    }
}
