namespace BackupMonitor.Service.Helper;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Services;

/// <summary>
/// Process-wide static state shared by every page and service; values set here are seen by all
/// users and circuits until overwritten.
/// </summary>
public class Globalne

{
    public static bool SinkronizacijaUToku { get; set; } = false;
    public static bool BackupUToku { get; set; } = false;
    public static string Naslov { get; set; } = string.Empty;

    // Runtime instance info (set at WSClient startup)
    public static Instance? CurrentInstance { get; set; }

    // FTP servers list (loaded from DB, used by database and settings pages)
    public static List<FtpModel>? FtpServers { get; set; } = null;

    // OSTALO configuration (loaded once at startup, used in many services)
    public static OstaloModel? Ostalo { get; set; } = null;
}
