/*
 * Connection settings for the central hub (address, port, hub name, reconnect delay), read and
 * saved through IHubService.
 */
namespace BackupMonitor.Data.Models
{
    public class HubModel
    {
        public int Id { get; set; }
        public string? HubAddress { get; set; }
        public int HubPort { get; set; }
        public string? HubName { get; set; }
        public bool KoristiPort { get; set; }
        public int AutoReconnectDelay { get; set; }
    }
}
