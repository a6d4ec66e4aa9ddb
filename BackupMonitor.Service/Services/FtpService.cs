/*
 * Stores FTP server records in the database and checks whether a server can be reached with given
 * credentials. The connection test picks one of four probes from the encryption text. Plain FTP
 * and explicit FTPS list the root through FtpWebRequest, implicit FTPS goes through FluentFTP, and
 * SFTP goes through SSH.NET. A failed test comes back as a false flag with a message, not as an
 * exception. Add, update and delete each save to the database and then replace Globalne.FtpServers
 * with a fresh read of every row, and stored passwords pass through IEncryptionService.
 */
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using BackupMonitor.Data.Models;
using BackupMonitor.Service.Data;
using BackupMonitor.Service.Helper;
using BackupMonitor.Service.Interfaces;
using FluentFTP;
using Microsoft.EntityFrameworkCore;
using Renci.SshNet;
using Serilog;

namespace BackupMonitor.Service.Services
{
    public class FtpService : IFtpService
    {
        private readonly IEncryptionService _encryptionService;
        private readonly AppDbContext _context;
        /// <summary>
        /// In milliseconds: 30000 is the request timeout for plain and explicit FTP, the connect
        /// timeout for implicit FTPS and the SFTP operation timeout.
        /// </summary>
        private readonly int _defaultTimeout;
        private readonly int _maxRetries;

        public FtpService(IEncryptionService encryptionService, AppDbContext context)
        {
            _encryptionService = encryptionService;
            _context = context;
            _defaultTimeout = 30000;
            _maxRetries = 3;
        }

        /// <summary>
        /// The port is passed on as given, with no default applied here. Any exception a probe lets
        /// escape, such as from the implicit FTPS path or a network failure, is logged and returned
        /// as its message.
        /// </summary>
        public async Task<(bool, string?)> TestFtpConnectionAsync(string ftpAddress, int port, string username, string password, string enkripcija)
        {
            // Address, username and password must be non-empty; port and encryption are not
            // checked here.
            if (string.IsNullOrEmpty(ftpAddress) || string.IsNullOrEmpty(username) || string.IsNullOrEmpty(password))
                return (false, "Nisu svi parametri popunjeni");

            try
            {
                Log.Information("Testiram konekciju na {Server}:{Port} koristeći {Encryption}", ftpAddress, port, enkripcija);

                // Matching ignores case, so "Implicit" and "IMPLICIT" both pick implicit FTPS.
                // Null stays null through ?. and, like "", selects plain FTP; a value of only
                // spaces falls to default.
                switch (enkripcija?.ToLower())
                {
                    case "implicit":
                        return await TestFtpsConnectionAsync(ftpAddress, port, username, password, true);
                    case "explicit":
                        return await TestFtpsConnectionAsync(ftpAddress, port, username, password, false);
                    case "sftp":
                        return await TestSftpConnectionAsync(ftpAddress, port, username, password);
                    case "":
                    case null:
                        return await TestPlainFtpConnectionAsync(ftpAddress, port, username, password);
                    default:
                        return (false, "Unknown encryption type: " + enkripcija);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Neuspješno konektovanje na server: {Server}:{Port}", ftpAddress, port);
                return (false, ex.Message);
            }
        }

        public async Task<List<FtpModel>> GetAllServersAsync()
        {
            return await _context.Ftps.ToListAsync();
        }

        public async Task<FtpModel?> GetServerByIdAsync(int id)
        {
            return await _context.Ftps.FindAsync(id);
        }

        /// <summary>
        /// Returns the new row's Id once committed. Missing server, name or address throws before
        /// any transaction starts; anything thrown inside is rolled back, then rethrown wrapped in
        /// InvalidOperationException.
        /// </summary>
        public async Task<int> AddServerAsync(FtpModel server)
        {
            ArgumentNullException.ThrowIfNull(server);

            if (string.IsNullOrWhiteSpace(server.Name))
                throw new ArgumentException("Server name is required", nameof(server));

            if (string.IsNullOrWhiteSpace(server.Address))
                throw new ArgumentException("Server address is required", nameof(server));

            try
            {
                await using var transaction = await _context.Database.BeginTransactionAsync();
                try
                {
                    // A blank password is stored as given; any other is encrypted before the
                    // insert.
                    if (!string.IsNullOrWhiteSpace(server.Password))
                        server.Password = _encryptionService.Encrypt(server.Password);

                    // Port 0 is treated as unset: Port=0 is saved as 21, while Port=2121 is kept.
                    server.Port = server.Port == 0 ? 21 : server.Port;
                    // New servers are always marked deletable, overriding the input;
                    // DeleteServerAsync refuses rows where this is false.
                    server.EnableDelete = true;

                    _context.Ftps.Add(server);
                    await _context.SaveChangesAsync();

                    // The reload runs through the same context inside the open transaction, so the
                    // new row is already visible to it.
                    Globalne.FtpServers.Clear();
                    Globalne.FtpServers = await GetAllServersAsync();

                    await transaction.CommitAsync();

                    Log.Information("FTP server {ServerName} successfully added with ID {ServerId}", server.Name, server.Id);
                    return server.Id;
                }
                catch (Exception)
                {
                    await transaction.RollbackAsync();
                    throw;
                }
            }
            catch (DbUpdateException ex)
            {
                // DbUpdateException is caught first so save failures get their own message; both
                // handlers keep the original as the inner exception.
                Log.Error(ex, "Database error while adding FTP server: {ServerName}", server.Name);
                throw new InvalidOperationException("Failed to add FTP server to database", ex);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error adding FTP server: {ServerName}", server.Name);
                throw new InvalidOperationException("Failed to add FTP server", ex);
            }
        }

        /// <summary>
        /// An unknown Id throws KeyNotFoundException. The incoming password is compared with the
        /// decrypted stored one, so resending the current plain text, or sending an empty value,
        /// keeps the stored cipher text; only a different non-empty value is encrypted anew.
        /// </summary>
        public async Task UpdateServerAsync(FtpModel server)
        {
            var existing = await _context.Ftps.FindAsync(server.Id);
            if (existing == null)
                throw new KeyNotFoundException($"FTP server with ID {server.Id} not found.");

            var decryptedPassword = _encryptionService.Decrypt(existing.Password);

            if (!string.IsNullOrEmpty(server.Password) && server.Password != decryptedPassword)
                server.Password = _encryptionService.Encrypt(server.Password);
            else
                server.Password = existing.Password;

            // Copies every matching property of the incoming object onto the tracked row, so
            // values left at their defaults on the input overwrite stored ones, EnableDelete
            // included.
            _context.Entry(existing).CurrentValues.SetValues(server);
            await _context.SaveChangesAsync();

            Globalne.FtpServers.Clear();
            Globalne.FtpServers = await GetAllServersAsync();

            Log.Information("FTP server {ServerName} je uspešno ažuriran sa ID {ServerId}", server.Name, server.Id);
        }

        /// <summary>
        /// An unknown Id throws KeyNotFoundException and EnableDelete false throws
        /// InvalidOperationException, both before anything is removed or reloaded.
        /// </summary>
        public async Task DeleteServerAsync(int id)
        {
            var existing = await _context.Ftps.FindAsync(id);
            if (existing == null)
                throw new KeyNotFoundException($"FTP server with ID {id} not found.");

            if (!existing.EnableDelete)
                throw new InvalidOperationException("This FTP server cannot be deleted.");

            _context.Ftps.Remove(existing);
            await _context.SaveChangesAsync();

            Globalne.FtpServers.Clear();
            Globalne.FtpServers = await GetAllServersAsync();
        }

        private async Task<(bool, string?)> TestPlainFtpConnectionAsync(string ftpAddress, int port, string username, string password)
        {
            var request = (FtpWebRequest)WebRequest.Create(new Uri($"ftp://{ftpAddress}:{port}"));
            // NLST on the root serves as the login check, run in passive, binary mode.
            request.Method = "NLST";
            request.Credentials = new NetworkCredential(username, password);
            request.Timeout = _defaultTimeout;
            request.UsePassive = true;
            request.UseBinary = true;

            try
            {
                using var response = (FtpWebResponse)await request.GetResponseAsync();
                // Only 125 (data connection open), 150 (opening it) and 226 (closing it) count as
                // success. Other codes return the server's status text.
                bool success = response.StatusCode == FtpStatusCode.DataAlreadyOpen || response.StatusCode == FtpStatusCode.OpeningData || response.StatusCode == FtpStatusCode.ClosingData;
                return (success, success ? null : response.StatusDescription);
            }
            catch (WebException ex) when (ex.Response is FtpWebResponse errorResponse)
            {
                // FTP error replies, such as a rejected login, return the server's status text. A
                // WebException without an FTP response, for example a failed name lookup, is not
                // caught here and reaches TestFtpConnectionAsync's handler.
                return (false, errorResponse.StatusDescription);
            }
        }

        private async Task<(bool, string?)> TestFtpsConnectionAsync(string ftpAddress, int port, string username, string password, bool isImplicit)
        {
            // ServicePointManager's callback is static and process-wide, so this assignment
            // applies to later TLS connections made through it, not only this test; it is set
            // before either branch.
            ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(ValidateServerCertificate);

            // FtpWebRequest knows no implicit FTPS (ftps:// is not a scheme it takes), so that mode
            // goes through FluentFTP with the same certificate rule; its errors reach the caller.
            if (isImplicit)
            {
                await using var client = new AsyncFtpClient(ftpAddress, username, password, port);
                client.Config.EncryptionMode = FtpEncryptionMode.Implicit;
                client.Config.ConnectTimeout = _defaultTimeout;
                // The accept flag comes from the same rule, so only a certificate with no policy
                // errors is accepted.
                client.ValidateCertificate += (_, e) => e.Accept = ValidateServerCertificate(client, e.Certificate, e.Chain, e.PolicyErrors);
                await client.Connect();
                // Listing the root proves the login works beyond the TLS handshake; exceptions
                // from Connect or GetListing are not caught in this method.
                await client.GetListing("/");
                return (true, null);
            }

            var request = (FtpWebRequest)WebRequest.Create(new Uri($"ftp://{ftpAddress}:{port}"));
            request.Method = "NLST";
            request.Credentials = new NetworkCredential(username, password);
            request.EnableSsl = true;
            request.UsePassive = true;
            request.UseBinary = true;
            request.Timeout = _defaultTimeout;

            try
            {
                using var response = (FtpWebResponse)await request.GetResponseAsync();
                bool success = response.StatusCode == FtpStatusCode.DataAlreadyOpen || response.StatusCode == FtpStatusCode.OpeningData || response.StatusCode == FtpStatusCode.ClosingData;
                return (success, success ? null : response.StatusDescription);
            }
            catch (WebException ex) when (ex.Response is FtpWebResponse errorResponse)
            {
                return (false, errorResponse.StatusDescription);
            }
        }

        /// <summary>
        /// SSH.NET's Connect and ListDirectory are synchronous, so they run on a thread-pool thread
        /// and the caller's await does not block.
        /// </summary>
        private async Task<(bool, string?)> TestSftpConnectionAsync(string sftpAddress, int port, string username, string password)
        {
            using var sftp = new SftpClient(sftpAddress, port, username, password);
            sftp.OperationTimeout = TimeSpan.FromMilliseconds(_defaultTimeout);

            try
            {
                await Task.Run(() =>
                {
                    sftp.Connect();
                    if (sftp.IsConnected)
                    {
                        sftp.ListDirectory("/");
                        sftp.Disconnect();
                    }
                });

                // Success here is (true, string.Empty), where the FTP probes return (true, null).
                return (true, string.Empty);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "SFTP connection failed to {Server}:{Port}", sftpAddress, port);
                return (false, ex.Message);
            }
        }

        /// <summary>
        /// Accepts only when the policy errors are None; a name mismatch, chain error or missing
        /// certificate rejects the connection and is logged as a warning.
        /// </summary>
        private bool ValidateServerCertificate(object sender, X509Certificate? certificate, X509Chain? chain, SslPolicyErrors sslPolicyErrors)
        {
            if (sslPolicyErrors != SslPolicyErrors.None)
                Log.Warning("SSL Certificate Validation Errors: {Errors}", sslPolicyErrors);

            return sslPolicyErrors == SslPolicyErrors.None;
        }
    }
}
