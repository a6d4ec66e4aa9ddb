using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.HttpResults;
using Renci.SshNet;
using System.Collections.Concurrent;
using System.ServiceProcess;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Components.Layout;

namespace BackupMonitor.Service.Helper
{
    /// <summary>
    /// Process-wide shared state; every member is static, so all requests, circuits and users of
    /// the service see the same values.
    /// </summary>
    public static partial class Globalne
    {
        static string _naslov;
        public static string AuthScheme { get; set; } = "ap-auth";
        public static string AuthCookie { get; set; } = "ap-auth";
        public static string AgentVerzija { get; set; } = string.Empty;
        public static string ConnectionString { get; set; }
        public static HubModel Hub { get; set; } = null;
        public static List<ConfigurationModel> Configurations { get; set; } = new List<ConfigurationModel>();
        public static List<FtpModel> FtpServers { get; set; } = new List<FtpModel>();

        private static ConfigurationModel _configuration;

        public static ConfigurationModel Configuration
        {
            get => _configuration;
            set
            {
                // Listeners run on every assignment, even when the same instance is set again.
                _configuration = value;
                OnConfigurationChanged?.Invoke();   // <-- notify listeners
            }
        }

        public static event Action OnConfigurationChanged;

        public static string Naslov
        {
            get
            {
                return _naslov;
            }
            set
            {
                _naslov = value;
                // The layout is notified on every assignment, even when the title is unchanged.
                MainLayout.NotifyNaslovChanged();
            }
        }

        // Handler za SignalR
        private static event Action SignalRStateChanged;

        public static void SubscribeSignalRStateChanged(Action handler)
        {
            SignalRStateChanged += handler;
        }

        public static void UnsubscribeSignalRStateChanged(Action handler)
        {
            SignalRStateChanged -= handler;
        }

        /// <summary>
        /// A plain List, unlike the per-label ConcurrentQueue store, so it is changed only under a
        /// lock on itself.
        /// </summary>
        public static List<string> _poruke = new List<string>();
        public static event Action OnPorukeChanged;
        public static void DodajPoruku(string poruka)
        {
            // Globalna poruka
            poruka = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss} - {poruka}";
            // Newest first; at most MaxGlobalPoruke (4) entries are kept, so the fifth insert
            // drops the oldest, which sits at the end.
            lock (_poruke)
            {
                _poruke.Insert(0, poruka);
                if (_poruke.Count > MaxGlobalPoruke)
                    _poruke.RemoveAt(_poruke.Count - 1);
            }
            OnPorukeChanged?.Invoke();
        }

        /// <summary>
        /// Porukeza daje poruku u za Label. Poruka će biti stavljena u red za taj label, a najstarija poruka će biti uklonjena ako
        /// je broj poruka za taj label veći od MaxPorukePerLabel. Event OnPorukeChanged će biti ispaljen kada se poruka doda ili ukloni.
        /// 
        /// Opcionalno Label se može dostavljati sa kvalifikatorom, npr. "InstallAgent:Backup", "InstallAgent:RDP" itd., 
        /// ali za razlikovanje se moraju dodati ":"
        /// </summary>
        /// <param name="label"></param>
        /// <param name="poruka"></param>
        public static void DodajPorukuZa(string label, string poruka)
        {
            if (string.IsNullOrWhiteSpace(label))
                label = "default";

            var text = $"{DateTime.Now:dd.MM.yyyy HH:mm:ss} - {poruka}";

            // Labels compare ignoring case, so "Backup" and "backup" share one queue; each queue
            // is created on first use.
            var q = PorukeByLabel.GetOrAdd(label, _ => new ConcurrentQueue<string>());
            q.Enqueue(text);

            // trim na maksimalni broj poruka po labelu
            while (q.Count > MaxPorukePerLabel && q.TryDequeue(out _)) { }

            OnPorukeChanged?.Invoke();
        }

        /// <summary>
        /// Vraća kopiju traženih poruka za labelu
        /// </summary>
        /// <param name="label"></param>
        /// <param name="take"></param>
        /// <returns></returns>
        public static IReadOnlyList<string> GetPorukeZa(string label, int take = MaxPorukePerLabel)
        {
            // A blank or unknown label yields an empty list, never null.
            if (string.IsNullOrWhiteSpace(label) || !PorukeByLabel.TryGetValue(label, out var q))
                return Array.Empty<string>();

            // The queue holds oldest first; reversing gives newest first, the same order as the
            // global list. Example: with 60 entries and take = 10, the newest ten come back.
            var arr = q.ToArray();
            Array.Reverse(arr);
            // Returns a copy, so callers can iterate it while new messages are added.
            return (take < arr.Length) ? arr.Take(take).ToArray() : arr;
        }

        /// <summary>
        /// Briše sve poruke za zadanu labelu. Event OnPorukeChanged će biti ispaljen.
        /// </summary>
        /// <param name="label"></param>
        public static void ClearPorukeZa(string label)
        {
            // Blank labels are ignored without raising the event, although DodajPorukuZa stores
            // them under "default".
            if (string.IsNullOrWhiteSpace(label)) return;
            PorukeByLabel.TryRemove(label, out _);
            OnPorukeChanged?.Invoke();
        }

        public static ConcurrentDictionary<string, ConcurrentQueue<string>> PorukeByLabel { get; }
            = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Briše sve poruke globalne i za svaku labelu. Event OnPorukeChanged će biti ispaljen.
        /// </summary>
        public static void ClearSvePoruke()
        {
            lock (_poruke) _poruke.Clear();
            PorukeByLabel.Clear();
            OnPorukeChanged?.Invoke();
        }

        private const int MaxGlobalPoruke = 4;
        private const int MaxPorukePerLabel = 50;

    }
}
