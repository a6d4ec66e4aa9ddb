namespace BackupMonitor.Service.Helper;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Services;

/// <summary>
/// Process-wide static state shared by every page and service; values set here are seen by all
/// users and circuits until overwritten.
/// </summary>
public static partial class Globalne

{
    public static bool SinkronizacijaUToku { get; set; } = false;
    public static bool BackupUToku { get; set; } = false;

    // Runtime instance info (set at WSClient startup)
    public static Instance? CurrentInstance { get; set; }

    // OSTALO configuration (loaded once at startup, used in many services)
    public static OstaloModel? Ostalo { get; set; } = null;
}
