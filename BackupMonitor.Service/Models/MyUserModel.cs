/*
 * User entity keyed by Id; Username, Password and Role must each be set on creation.
 */
using System.ComponentModel.DataAnnotations;

namespace BackupMonitor.Service.Models
{
    public class MyUserModel
    {
        [Key]
        public int Id { get; set; }

        public required string Username { get; set; }
        public required string Password { get; set; }

        public required string Role { get; set; }

    }
}
