/*
 * The client method the control hub calls; BackupMonitorService listens for it to read
 * "agentversion@" replies.
 */
namespace BackupMonitor.Service.Hub
{
    public interface IControlHub
    {
        Task ReceiveNotification(string message);
    }
}
