// STAND-IN: Windows' service manager (System.ServiceProcess.ServiceController) and the WMI queries on
// Win32_Service (System.Management) that the agent's Worker uses. The agent compiles this file only
// when it is not built for Windows; on Windows the real packages stay. The services are the entries
// of a JSON file (the agent's setting "ServicesFile", next to its appsettings.json by default):
//   { "OBLEBEX": { "Status": "Running", "StartMode": "Auto", "PathName": "\"/srv/bm/BackupMonitor.Service.exe\"", "ProcessId": 0 } }
// Start, Stop and Continue change the Status in that file; Start on a Disabled service fails as
// Windows does (Win32 error 1058).
using System.ComponentModel;
using System.Text.Json;
using System.Text.Json.Serialization;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }

    public class TimeoutException(string message) : Exception(message);

    public class ServiceEntry
    {
        public ServiceControllerStatus Status { get; set; } = ServiceControllerStatus.Stopped;
        public string StartMode { get; set; } = "Auto";
        public string? PathName { get; set; }
        public uint ProcessId { get; set; }
    }

    public static class ServiceManager
    {
        private static readonly JsonSerializerOptions Json = new() { WriteIndented = true, Converters = { new JsonStringEnumConverter() } };
        private static readonly object Gate = new();

        public static string FilePath { get; set; } = Path.Combine(AppContext.BaseDirectory,
            new ConfigurationBuilder().SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json", optional: true)
                .Build()["ServicesFile"] ?? "services.json");

        public static Dictionary<string, ServiceEntry> Read()
        {
            lock (Gate)
                return JsonSerializer.Deserialize<Dictionary<string, ServiceEntry>>(File.ReadAllText(FilePath), Json)!;
        }

        public static ServiceEntry Get(string name) =>
            Read().TryGetValue(name, out var entry) ? entry : throw new InvalidOperationException($"Service {name} was not found on computer '.'.");

        public static void Change(string name, Action<ServiceEntry> change)
        {
            lock (Gate)
            {
                var services = Read();
                change(services.TryGetValue(name, out var entry) ? entry : throw new InvalidOperationException($"Service {name} was not found on computer '.'."));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(services, Json));
            }
        }
    }

    public class ServiceController(string name) : IDisposable
    {
        public ServiceControllerStatus Status { get; private set; } = ServiceManager.Get(name).Status;
        public bool CanStop => Status == ServiceControllerStatus.Running;

        public void Refresh() => Status = ServiceManager.Get(name).Status;

        public void Start() => ServiceManager.Change(name, service =>
        {
            if (service.StartMode.Equals("Disabled", StringComparison.OrdinalIgnoreCase))
                throw new InvalidOperationException($"Cannot start service {name} on computer '.'.", new Win32Exception(1058));
            service.Status = ServiceControllerStatus.Running;
        });

        public void Stop() => ServiceManager.Change(name, service => service.Status = ServiceControllerStatus.Stopped);

        public void Continue() => ServiceManager.Change(name, service => service.Status = ServiceControllerStatus.Running);

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            var until = DateTime.UtcNow + timeout;
            for (Refresh(); Status != desiredStatus; Refresh())
            {
                if (DateTime.UtcNow > until) throw new TimeoutException("Time out has expired and the operation has not been completed.");
                Thread.Sleep(250);
            }
        }

        public void Dispose() { }
    }
}

namespace System.Management
{
    using System.ServiceProcess;

    /// <summary>
    /// Answers "SELECT ... FROM Win32_Service WHERE Name = '...'" from the service file.
    /// </summary>
    public class ManagementObjectSearcher(string query) : IDisposable
    {
        public IEnumerable<ManagementObject> Get()
        {
            var name = Regex.Match(query, @"Name\s*=\s*'((?:[^'\\]|\\.)*)'").Groups[1].Value.Replace("\\'", "'").Replace("\\\\", "\\");
            return ServiceManager.Read().TryGetValue(name, out var service) ? [new ManagementObject(service)] : [];
        }

        public void Dispose() { }
    }

    public class ManagementObject(ServiceEntry service)
    {
        public object? this[string property] => property switch
        {
            "PathName" => service.PathName,
            "StartMode" => service.StartMode,
            "ProcessId" => service.ProcessId,
            "State" => service.Status.ToString(),
            _ => null
        };
    }
}
