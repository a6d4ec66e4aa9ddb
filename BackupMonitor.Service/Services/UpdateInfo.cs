namespace BackupMonitor.Service.Services
{
    /// <summary>
    /// The hub's answer to api/update/latest.
    /// </summary>
    public record UpdateInfo(string Version, string DownloadUrl);

    /// <summary>
    /// Result of CheckForUpdateAsync: whether a newer version was downloaded, and its zip's name.
    /// </summary>
    public record UpdateChecker(bool Downloaded, string? FileName);
}
