/*
 * Data to register a client under a company: a required name and CompanyId, plus an optional
 * subscription end, Adresa and Grad.
 */
namespace BackupMonitor.Data.Requests
{
    public class RegisterClientRequest
    {
        public required string Name { get; set; }
        public required Guid CompanyId { get; set; }
        public bool Subscribed { get; set; }
        public DateTime? SubscriptionEnd { get; set; }
        public string? Adresa { get; set; }
        public string? Grad { get; set; }
    }
}
