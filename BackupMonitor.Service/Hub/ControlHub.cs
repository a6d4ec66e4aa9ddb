/*
 * SignalR hub clients connect to; SendMessageToControl relays a message to every connected client
 * through IControlHub.ReceiveNotification, and the connect and disconnect overrides only call the
 * base hub.
 */
using Microsoft.AspNetCore.SignalR;

namespace BackupMonitor.Service.Hub
{
    public class ControlHub : Microsoft.AspNetCore.SignalR.Hub<IControlHub>
    {
        public override async Task OnConnectedAsync()
        {
            await base.OnConnectedAsync();
        }

        public override async Task OnDisconnectedAsync(Exception? exception)
        {
            await base.OnDisconnectedAsync(exception);
        }

        public async Task SendMessageToControl(string message)
        {
            await Clients.All.ReceiveNotification(message);
        }
    }
}
