/*
 * Contracts of the service's stores and backup machinery. Program.cs registers the stores and the
 * notifier per scope, and BackupScheduler as one singleton behind IBackupScheduler that is also
 * the hosted service; each backup run resolves IEncryptionService and IBackupNotifier from its own
 * scope.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Models;

namespace BackupMonitor.Service.Interfaces
{
    /// <summary>
    /// Reversible encryption for stored secrets; BackupScheduler decrypts FTP and database
    /// passwords with it only just before use.
    /// </summary>
    public interface IEncryptionService
    {
        string Encrypt(string plainText);
        string Decrypt(string cipherText);
    }

    public interface IConfigurationService
    {
        Task<List<ConfigurationModel>> GetConfigurations();
        Task<ConfigurationModel> UpdateConfigurations(ConfigurationModel configuration);
        Task<ConfigurationModel> AddConnection(ConfigurationModel configuration);
        Task<bool> DeleteConfigurationAsync(int configurationId);
    }

    public interface IFtpService
    {
        Task<(bool, string?)> TestFtpConnectionAsync(string ftpAddress, int port, string username, string password, string enkripcija);
        Task<List<FtpModel>> GetAllServersAsync();
        Task<int> AddServerAsync(FtpModel server);
        Task UpdateServerAsync(FtpModel server);
        Task DeleteServerAsync(int id);
    }

    public interface IHubService
    {
        Task<HubModel?> GetAsync();
        Task<HubModel?> UpsertAsync(HubModel model);
    }

    public interface IOstaloService
    {
        Task<OstaloModel?> GetAsync();
        Task<OstaloModel?> UpsertAsync(OstaloModel model);
    }

    public interface IBackupConfigService
    {
        Task<BackupModel?> GetBackupForConfigurationAsync(int configurationId);
        Task<BackupModel> CreateAsync(BackupModel model);
        Task<BackupModel> UpdateAsync(BackupModel model);
        Task DeleteAsync(int backupId);
    }

    /// <summary>
    /// BackupScheduler's RunAsync calls NotifyStartedAsync once, NotifyPhaseAsync for each dump,
    /// zip and upload step, NotifyUploadResultAsync once per server per database, and then one of
    /// NotifyErrorAsync or NotifyCompletedAsync; it always passes CancellationToken.None.
    /// </summary>
    public interface IBackupNotifier
    {
        Task NotifyStartedAsync(int backupModelId, string databaseName, DateTime startedUtc, CancellationToken ct);
        Task NotifyPhaseAsync(int backupModelId, string databaseName, string phase, string? detail, CancellationToken ct);
        Task NotifyUploadResultAsync(int backupModelId, string databaseName, string serverName, bool success, string? error, CancellationToken ct);
        Task NotifyCompletedAsync(int backupModelId, BackupResult result, CancellationToken ct);
        Task NotifyErrorAsync(int backupModelId, string databaseName, string error, CancellationToken ct);
    }

    /// <summary>
    /// TriggerNowAsync returns false while the plan is running or within two minutes of its last
    /// finish; otherwise it starts the run in the background and returns true without waiting for
    /// it.
    /// </summary>
    public interface IBackupScheduler
    {
        bool IsRunning(int backupModelId);
        Task<bool> TriggerNowAsync(int backupModelId);
    }
}
