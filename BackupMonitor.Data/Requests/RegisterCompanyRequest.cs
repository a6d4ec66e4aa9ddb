/*
 * Company registration payload whose only field, Name, must be set at construction.
 */
namespace BackupMonitor.Data.Requests
{
    public class RegisterCompanyRequest
    {
        public required string Name { get; set; }
    }
}
