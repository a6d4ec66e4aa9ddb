/*
 * Gathers machine, database and backup facts for one configured database and posts them as JSON to
 * a hub over HTTP, and it also creates the local folders the service works in.
 * UpdateClientsTableAsync finds the configuration by label in Globalne.Configurations and reads
 * file sizes and versions. It then picks the newest backup ZIP, asks WMI, the registry and
 * kernel32 for OS, RAM, CPU and storage details, and queries the Firebird database for room counts
 * and unsent fiscal invoices. Each private helper catches its own errors and returns a fallback
 * value, so one failed probe only blanks its own field. A per-process dictionary keyed by client
 * key or label holds the signature of the last payload the hub accepted, and when the signature
 * has not changed the POST is skipped.
 */
using BackupMonitor.Data.Models;
using BackupMonitor.Data.Requests;
using BackupMonitor.Service.Services;
using Dapper;
using FirebirdSql.Data.FirebirdClient;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Net.Http;
using System.Net.Http.Json;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using static BackupMonitor.Service.Services.BackupMonitorService;

/// <summary>
/// Contains utility methods for backup processing and client data extraction for the Hotelier system.
/// </summary>
namespace BackupMonitor.Service.Helper
{ 
   /// <summary>
   /// Holds no state apart from _lastClientInfo, which every caller shares; it is a
   /// ConcurrentDictionary, so calls running at the same time can read and write it without an
   /// explicit lock.
   /// </summary>
   public static class MyProc
    {
        /// <summary>
        /// Ensures that required local folders exist, based on which section was triggered.
        /// </summary>
        public static async Task EnsureDirectoriesExist(bool start = false)
        {
            // Paths are collected first so that one try block covers every creation; the first
            // failure ends the loop, and the folders after it are not attempted in that call.
            var directoriesToEnsure = new List<string>();

            // With start set, only two fixed folders under Program Files are ensured; otherwise
            // only the backup folders of configurations are ensured, so one call never mixes the
            // two sets.
            if (start) 
            { 
                directoriesToEnsure.Add(@"C:\Program Files\Fabrikam Soft\Data");
                directoriesToEnsure.Add(@"C:\Program Files\Fabrikam Soft\Update");
            }
            else
            {
                // Inactive configurations are skipped, so their backup folders are never created
                // here, even when they are missing.
                foreach (ConfigurationModel config in Globalne.Configurations)
                {
                    if(config.IsActive)
                        directoriesToEnsure.Add(config.BackupFolder);
                }
            }

            try
            {
                foreach (var dir in directoriesToEnsure)
                {
                    // The Exists check limits the log line to folders that were actually created;
                    // Directory.CreateDirectory also creates any missing parent folders.
                    if (!Directory.Exists(dir))
                    {
                        Directory.CreateDirectory(dir);
                        Serilog.Log.Information($"      ✅ folder kreiran: {dir}");
                    }
                }
            }
            catch (Exception ex)
            {
                // Failure to create folders may be caused by missing permissions or disk issues.
                Serilog.Log.Error(ex, "   ❌ Greška prilikom kreiranja foldera.");
            }
        }

        /// <summary>
        /// Sends current Hotelier metadata and database size to the monitoring sistem.
        /// </summary>
        /// <param name="label">Database label used in the system configuration.</param>
        public static async Task UpdateClientsTableAsync(string label)
        {
            try
            {
                var httpClientHandler = new HttpClientHandler();

                // A new HttpClient is made for each call; its BaseAddress is set only just before
                // the POST, from whatever Globalne.Hub holds at that moment.
                using (var Http = new HttpClient(httpClientHandler))
                {
                    // Resolve backup configuration for the given database label.
                    ConfigurationModel? config = Globalne.Configurations.FirstOrDefault(c => c.Label == label);
                    // An unknown label ends the call with a warning, and nothing is sent.
                    if (config == null)
                    {
                        Serilog.Log.Warning("UpdateClientsTableAsync: config not found for label {Label}", label);
                        return;
                    }

                    // Agent version is the product version trimmed to x.y.z, else the assembly
                    // version's first three parts, else "0.0.0"; for example, a product version
                    // "2.4.1+abc" fails Version.TryParse, the regex in NormalizeVersionXyz
                    // extracts "2.4.1", and that is returned.
                    var agentAssembly = Assembly.GetExecutingAssembly();
                    var agentVersionInfo = FileVersionInfo.GetVersionInfo(agentAssembly.Location);
                    string cVerzija = NormalizeVersionXyz(agentVersionInfo.ProductVersion) ?? agentAssembly.GetName().Version?.ToString(3) ?? "0.0.0";

                    var database = config.HotelierDatabase;

                    double velicina = 0;

                    // Get database file size (if exists)
                    if (!string.IsNullOrWhiteSpace(database) && File.Exists(database))
                    {
                        // Size is in megabytes with two decimals: a 52,428,800-byte file gives
                        // 50.0. It stays 0 when the path is blank or the file is missing.
                        var fileSize = new FileInfo(database).Length;
                        velicina = Math.Round(fileSize / 1024.0 / 1024.0, 2);
                    }

                    // These stay null or 0 unless a backup ZIP is found, and a null LastBackupDate
                    // also leaves BackupStatus and BackupStatusMessage null in the request.
                    DateTime? LastBackupDate = null;
                    DateTime? NextBackupDate = null;
                    double VelicinaBekapaMB = 0.0;

                    // Pick most recent backup ZIP in BackupFolder
                    try
                    {
                        // Backups are matched by the database file's base name: a database at
                        // D:\Data\HOTEL.FDB makes the search look for HOTEL_*.zip in the top level
                        // of the backup folder only.
                        var dbBase = !string.IsNullOrWhiteSpace(database) ? Path.GetFileNameWithoutExtension(database) : null;

                        var backupFolder = config.BackupFolder;
                        if (!string.IsNullOrWhiteSpace(dbBase) && !string.IsNullOrWhiteSpace(backupFolder) && Directory.Exists(backupFolder))
                        {
                            // The newest file is chosen by last-write time, not by the timestamp
                            // in its name; the name is parsed afterwards only to get the reported
                            // date.
                            var latestZip = Directory
                                .EnumerateFiles(backupFolder, dbBase + "_*.zip", SearchOption.TopDirectoryOnly)
                                .Select(p => new FileInfo(p))
                                .OrderByDescending(fi => fi.LastWriteTimeUtc)
                                .FirstOrDefault();

                            if (latestZip != null)
                            {
                                VelicinaBekapaMB = Math.Round(latestZip.Length / 1024.0 / 1024.0, 2);

                                // Prefer parsing timestamp from filename (created local time in formatName)
                                var parsed = TryParseZipTimestampUtc(latestZip.Name);
                                // When the name lacks the _dd_MM_yyyy_HH_mm_ss suffix, the file's
                                // UTC write time is used instead, so LastBackupDate is UTC in both
                                // cases; NextBackupDate is simply that moment plus 24 hours.
                                LastBackupDate = parsed ?? latestZip.LastWriteTimeUtc;
                                // Assume backups are daily
                                NextBackupDate = LastBackupDate?.AddDays(1);
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        // This is only logged at Debug level; size and dates keep their defaults,
                        // and the report still goes on to be sent.
                        Serilog.Log.Debug(ex, "UpdateClientsTableAsync: unable to infer last backup from ZIP files for {Label}", label);
                    }

                    // Get Hotelier.Client.exe path (best-effort)
                    string hotelierClientPath = Path.Combine(config.HotelierClientFolder ?? string.Empty, "Hotelier.Client.exe");

                    // Get Hotelier version
                    string HotelierVersion = "N/A";
                    // Without the client executable the version stays "N/A"; with it, a file
                    // version that cannot be normalized reports "0.0.0", so the two cases stay
                    // distinct for the hub.
                    if (File.Exists(hotelierClientPath))
                    {
                        var hotelierVersionInfo = FileVersionInfo.GetVersionInfo(hotelierClientPath);
                        HotelierVersion = NormalizeVersionXyz(hotelierVersionInfo.FileVersion) ?? "0.0.0";
                    }

                    // Get backup drive letter (e.g. "C:\")
                    string backupDriveRoot = Path.GetPathRoot(config.BackupFolder ?? string.Empty) ?? Path.GetPathRoot(Environment.SystemDirectory)!;
                    // Free and total space are in GiB with two decimals, so 1,073,741,824 bytes
                    // gives 1.0. An exception from DriveInfo here reaches the outer catch, and
                    // then nothing is sent for this label.
                    var drive = new DriveInfo(backupDriveRoot);
                    double slobodanProstorDiskaGB = Math.Round(drive.AvailableFreeSpace / 1024.0 / 1024.0 / 1024.0, 2);
                    double velicinaDiskaGB = Math.Round(drive.TotalSize / 1024.0 / 1024.0 / 1024.0, 2);

                    // System (OS) drive stats (to avoid confusing drive with secondary DB/backup drive)
                    string systemDriveRoot = Path.GetPathRoot(Environment.SystemDirectory) ?? Path.GetPathRoot(Environment.CurrentDirectory)!; // e.g. "C:\" (off Windows, the working folder's root)
                    // These are the same GiB figures for the drive holding the system folder, sent
                    // separately as VelicinaCDiska and SlobodanProstorCDiska.
                    var systemDrive = new DriveInfo(systemDriveRoot);
                    double systemSlobodanProstorDiskaGB = Math.Round(systemDrive.AvailableFreeSpace / 1024.0 / 1024.0 / 1024.0, 2);
                    double systemVelicinaDiskaGB = Math.Round(systemDrive.TotalSize / 1024.0 / 1024.0 / 1024.0, 2);

                    // Windows version (best-effort)
                    string osVersion = GetWindowsVersionLabel();

                    // RAM (GB)
                    (double ramUkupnoGB, double ramSlobodnoGB) = GetRamInfoGb();

                    // CPU model
                    string cpuModel = GetCpuModel();

                    // Storage type (best-effort med-fejk; fallback na flash/SSD heuristiku)
                    string storageType = GetStorageTypeForLogicalDrive(backupDriveRoot);
                    // A second storage probe targets the drive that holds the client folder; its
                    // result goes out as CStorageType, while StorageType describes the backup
                    // drive.
                    var cacheDriveRoot = Path.GetPathRoot(config.HotelierClientFolder ?? string.Empty) ?? Path.GetPathRoot(Environment.SystemDirectory)!;

                    string cStorageType = GetStorageTypeForLogicalDrive(cacheDriveRoot);

                    // These defaults are what the hub receives when the database queries are
                    // skipped: zero rooms, zero invoices, 2000-01-01 as the oldest date, and an
                    // empty JSON array.
                    int brojSoba = 0;
                    int NefiskalizovaniRacuni = 0;
                    DateTime DatumNefiskalizovaniOd = new DateTime(2000, 1, 1);
                    string jsonPodaci = "[]";

                    // Query BROJ_SOBA from the database
                    try
                    {
                        // A blank database path skips the password lookup, the connection and both
                        // queries.
                        if (!string.IsNullOrWhiteSpace(database))
                        {
                            // Decrypt stored database password if present
                            string? encryptedPwd = Globalne.Ostalo?.DatabasePassword;
                            // A fixed default password is used when none is stored or when
                            // decryption throws; the decrypted value replaces it only when
                            // decryption succeeds.
                            string dbPassword = "masterkey";
                            if (!string.IsNullOrWhiteSpace(encryptedPwd))
                            {
                                try
                                {
                                    var enc = new EncryptionService();
                                    dbPassword = enc.Decrypt(encryptedPwd);
                                }
                                catch (Exception ex)
                                {
                                    Serilog.Log.Warning(ex, "Decryption of database password failed. Falling back to 'masterkey'.");
                                    dbPassword = "masterkey";
                                }
                            }

                            // The connection always targets localhost. Port and user come from
                            // Globalne.Ostalo when they are set, otherwise 3050 and SYSDBA; with
                            // Pooling on, repeated calls reuse pooled connections for the same
                            // connection string.
                            var fbCsb = new FbConnectionStringBuilder
                            {
                                Database = database,
                                DataSource = "localhost",
                                Port = (Globalne.Ostalo?.DatabasePort ?? 0) > 0 ? Globalne.Ostalo.DatabasePort : 3050,
                                UserID = string.IsNullOrWhiteSpace(Globalne.Ostalo?.DatabaseUsername) ? "SYSDBA" : Globalne.Ostalo.DatabaseUsername,
                                Password = dbPassword,
                                Charset = "UTF8",
                                Dialect = 3,
                                Pooling = true
                            };

                            // await using disposes the connection when the try block is left,
                            // whether normally or through an exception.
                            await using var fb = new FbConnection(fbCsb.ToString());
                            await fb.OpenAsync();
                            // Counts rooms flagged active and not virtual; ExecuteScalarAsync<int>
                            // converts the COUNT result to int.
                            brojSoba = await fb.ExecuteScalarAsync<int>(@"
                                    SELECT COUNT(*) AS BROJ_SOBA
                                    FROM H_SOBE
                                    WHERE AKTIVNA = 1
                                    AND VIRTUELNA = 0");
                            // Counts and lists the unsent fiscal invoices of types 0, 1, 2 and 4
                            // issued in the last 30 days, oldest first. COUNT runs over the inner
                            // FIRST 20 rows, so BROJ_RACUNA never exceeds 20 even when more are
                            // unsent. With no rows, MIN gives NULL and LIST gives NULL, which
                            // makes the whole '[' || ... || ']' NULL; the C# side then falls back
                            // to 2000-01-01 and "[]". Quotes, backslashes and line breaks in
                            // the texts are escaped, so the list stays valid JSON.
                            var result = await fb.QueryFirstOrDefaultAsync(@"SELECT COUNT(*) AS BROJ_RACUNA, MIN(VREME_IZDAVANJA) AS NAJSTARIJI_DATUM,
                     '[' || 
                          LIST(
                          '{' ||
                           '""tip računa"":""' ||
                               CASE 
                                    WHEN ID_TIPA_RACUNA = 0 THEN 'slobodan račun'
                                    WHEN ID_TIPA_RACUNA = 1 THEN 'hotelski račun'
                                    WHEN ID_TIPA_RACUNA = 2 THEN 'avansni račun'
                                    WHEN ID_TIPA_RACUNA = 4 THEN 'knjižno odobrenje'
                                    ELSE 'nepoznat'
                               END
                               || '"",' ||
                               '""broj računa"":""' || REPLACE(REPLACE(REPLACE(REPLACE(COALESCE(BROJ_RACUNA,''), '\', '\\'), '""', '\""'), ASCII_CHAR(13), '\r'), ASCII_CHAR(10), '\n') || '"",' ||
                               '""iznos računa"":' || CAST(CAST(IZNOS_RACUNA AS NUMERIC(18,2)) AS VARCHAR(20)) || ',' ||
                               '""vreme izdavanja"":""' || CAST(VREME_IZDAVANJA AS VARCHAR(24)) || '"",' ||
                               '""greška"":""' || REPLACE(REPLACE(REPLACE(REPLACE(COALESCE(CAST(GRESKA AS VARCHAR(1000)), ''), '\', '\\'), '""', '\""'), ASCII_CHAR(13), '\r'), ASCII_CHAR(10), '\n') || '""' ||
                               CASE 
                                    WHEN GOST IS NOT NULL AND GOST <> '' THEN ',' || '""gost"":""' || REPLACE(REPLACE(REPLACE(REPLACE(GOST, '\', '\\'), '""', '\""'), ASCII_CHAR(13), '\r'), ASCII_CHAR(10), '\n') || '""'
                               ELSE ''
                               END ||
                               CASE 
                                    WHEN SOBA IS NOT NULL AND SOBA <> '' THEN ',' || '""soba"":""' || REPLACE(REPLACE(REPLACE(REPLACE(SOBA, '\', '\\'), '""', '\""'), ASCII_CHAR(13), '\r'), ASCII_CHAR(10), '\n') || '""'
                               ELSE ''
                               END ||
                               '}',
                               ','
                               )
                               || ']' AS JSON_PODACI
                          FROM (SELECT FIRST 20 VREME_IZDAVANJA, IZNOS_RACUNA, GRESKA, BROJ_RACUNA, GOST, SOBA, ID_TIPA_RACUNA
                          FROM H_RACUNI_FISKAL_CG
                          WHERE POSLAT = 0
                               AND ID_TIPA_RACUNA IN (0, 1, 2, 4)
                               AND VREME_IZDAVANJA >= DATEADD(-30 DAY TO CURRENT_TIMESTAMP)
                          ORDER BY VREME_IZDAVANJA
                          ) t;");

                            // The aggregate query returns one dynamic row. Convert.ToInt32 handles
                            // COUNT arriving as another numeric type, and the null checks cover a
                            // missing row or NULL columns, which fall back to 0, 2000-01-01 and
                            // "[]".
                            NefiskalizovaniRacuni = Convert.ToInt32(result?.BROJ_RACUNA ?? 0);
                            DatumNefiskalizovaniOd = result?.NAJSTARIJI_DATUM ?? new DateTime(2000, 1, 1);
                            jsonPodaci = result?.JSON_PODACI ?? "[]";
                        }
                    }
                    catch (Exception ex)
                    {
                        // Only the room count and the JSON are reset here; the invoice count and
                        // the oldest date keep whatever values they had when the failure happened.
                        Serilog.Log.Warning(ex, "Greška pri očitavanju BROJ_SOBA iz Firebird baze: {Db}", database);
                        brojSoba = 0;
                        jsonPodaci = "[]";
                    }

                    string AgentVerzija = Globalne.AgentVerzija;

                    // The cache key is the client key as text, or else the label, or else
                    // "unknown"; the dictionary compares keys without regard to case.
                    var cacheKey = config.ClientKey?.ToString();
                    if (string.IsNullOrWhiteSpace(cacheKey))
                        cacheKey = config.Label ?? "unknown";

                    // Only these six values decide whether to resend. A change in disk space, RAM,
                    // database size, backup size or the invoice JSON alone, with these values
                    // unchanged, does not trigger a POST.
                    var currentSig = new ClientInfoSignature(HotelierVersion, cVerzija, AgentVerzija, NefiskalizovaniRacuni, brojSoba, LastBackupDate);

                    // Avoid sending the same payload repeatedly (reduces DB writes on the Hub)
                    if (_lastClientInfo.TryGetValue(cacheKey, out var prevSig) && prevSig == currentSig)
                    {
                        // Nothing is sent and the cache is left as it is, so the next call
                        // compares against the same stored signature.
                        Serilog.Log.Debug("Client info unchanged; skipping POST for {Label}", label);
                        return;
                    }

                    // Create request body matching ClientUpdateRequest on server
                    var request = new ClientUpdateDto
                    {
                        ClientId = config.ClientKey.Value,
                        HotelierVerzija = HotelierVersion,
                        VelicinaBaze = velicina,
                        ClientVerzija = cVerzija,
                        AgentVerzija = AgentVerzija,
                        IsHosted = config.IsHost,

                        VelicinaDiska = velicinaDiskaGB,
                        SlobodanProstorDiska = slobodanProstorDiskaGB,

                        WindowsVerzija = osVersion,
                        RamUkupnoGB = ramUkupnoGB,
                        RamSlobodnoGB = ramSlobodnoGB,
                        CpuModel = cpuModel,
                        StorageType = storageType,
                        BrojSoba = brojSoba,

                        BrojNef = NefiskalizovaniRacuni,
                        NajstarijiNef = DatumNefiskalizovaniOd,
                        JsonNef = jsonPodaci,

                        VelicinaCDiska = systemVelicinaDiskaGB,
                        SlobodanProstorCDiska = systemSlobodanProstorDiskaGB,
                        CStorageType = cStorageType,

                        VelicinaBekapa = VelicinaBekapaMB,
                        LastBackupDate = LastBackupDate,
                        NextBackupDate = NextBackupDate,

                        // Optional derived backup health
                        BackupStatus = LastBackupDate.HasValue ? true : null,
                        BackupStatusMessage = LastBackupDate.HasValue ? "success" : null
                    };

                    // Global Hub base address (configured at startup from Globalne.Hub)
                    Http.BaseAddress = Globalne.Hub.KoristiPort ? new Uri($"{Globalne.Hub.HubAddress.TrimEnd('/')}:{Globalne.Hub.HubPort}/") : new Uri(Globalne.Hub.HubAddress.TrimEnd('/') + "/");

                    // Send as JSON to the hub (endpoint expects ClientUpdateRequest)
                    var response = await Http.PostAsJsonAsync("api/clients/updateclientinfo/", request);

                    // On a non-success status the signature is not cached, so the next call with
                    // the same data tries the POST again.
                    if (!response.IsSuccessStatusCode)
                    {
                        Serilog.Log.Error("❌ Greška pri slanju informacija za sistem, {Label} : {Code}",
                                label, response.StatusCode);
                        return;
                    }

                    // Cache signature only after a successful send
                    _lastClientInfo[cacheKey] = currentSig;
                }
            }
            catch (Exception ex)
            {
                // Any exception not caught earlier ends up here, including HTTP send failures;
                // only the message is logged, without the stack trace.
                Serilog.Log.Error("❌ Greška u kreiranju informacija za sistem {Label} - UpdateClientsTableAsync : {Msg}",
                                label, ex.Message);
            }
        }

        #region WindowsLabel
        /// <summary>
        /// Best-effort Windows edition label (Workstation vs Server).
        /// Prefers ProductType (1=Workstation, 2/3=Server) when available;
        /// falls back to version+build mapping otherwise.
        /// </summary>
        private static string GetWindowsVersionLabel()
        {
            // Starts from Environment.OSVersion and lets WMI override the build number and product
            // type; if WMI fails, productType stays 1 and the machine is labelled as a
            // workstation.
            try
            {
                var v = Environment.OSVersion.Version;
                int build = v.Build;
                int productType = 1;

                try
                {
                    using var s = new ManagementObjectSearcher("SELECT ProductType, BuildNumber FROM Win32_OperatingSystem");
                    using var col = s.Get();
                    // Only the first instance returned is read; the break leaves the loop right
                    // after it.
                    foreach (ManagementObject mo in col.Cast<ManagementObject>())
                    {
                        if (mo["ProductType"] != null) productType = Convert.ToInt32(mo["ProductType"]);
                        if (mo["BuildNumber"] != null && int.TryParse(mo["BuildNumber"].ToString(), out var b)) build = b;
                        break;
                    }
                }
                catch { /* ignore */ }

                bool isServer = (productType != 1);

                if (!isServer)
                {
                    // Workstation branch: major version 10 with build 19045 gives "Windows 10",
                    // and build 22631 gives "Windows 11".
                    if (v.Major == 6 && v.Minor == 1) return "Windows 7";
                    if (v.Major == 6 && v.Minor == 2) return "Windows 8";
                    if (v.Major == 6 && v.Minor == 3) return "Windows 8.1";

                    if (v.Major == 10)
                    {
                        return build >= 22000 ? "Windows 11" : "Windows 10";
                    }

                    // Any other workstation version falls through to raw numbers, so version 6.0
                    // with build 6002 gives "Windows 6.0.6002".
                    return $"Windows {v.Major}.{v.Minor}.{build}";
                }
                else
                {
                    if (v.Major == 6 && v.Minor == 2) return "Windows Server 2012";
                    if (v.Major == 6 && v.Minor == 3) return "Windows Server 2012 R2";

                    if (v.Major == 10)
                    {
                        // Thresholds are checked from highest to lowest, so build 20348 maps to
                        // 2022, and build 25000 also maps to 2022 because it is below 26100.
                        if (build >= 26100) return "Windows Server 2025";
                        if (build >= 20348) return "Windows Server 2022";
                        if (build >= 17763) return "Windows Server 2019";
                        if (build >= 14393) return "Windows Server 2016";
                    }

                    // Server versions with no matching branch, such as 6.1 with build 7601, come
                    // out as "Windows Server 6.1.7601".
                    return $"Windows Server {v.Major}.{v.Minor}.{build}";
                }
            }
            catch
            {
                // Any exception in the mapping above falls back to the runtime's own version
                // string.
                return Environment.OSVersion.VersionString;
            }
        }
        #endregion

        #region VersionNormalizer
        /// <summary>
        /// Normalizes any version string into strict "x.y.z" format.
        /// Examples:
        /// "26.1.21.1" -> "26.1.21"
        /// "25.1.1.0" -> "25.1.1"
        /// "0.0.7.0" -> "0.0.7"
        /// </summary>
        public static string? NormalizeVersionXyz(string? value)
        {
            // Null or blank input returns null, so callers can chain ?? fallbacks after it.
            if (string.IsNullOrWhiteSpace(value))
                return null;

            // Try to parse full version first
            if (Version.TryParse(value, out var parsed))
            {
                return $"{parsed.Major}.{parsed.Minor}.{Math.Max(parsed.Build, 0)}"; // Major.Minor.Build, "1.2" -> "1.2.0"
            }

            // Fallback: extract numeric parts manually
            var match = Regex.Match(value, @"\d+(\.\d+){0,3}");
            if (match.Success && Version.TryParse(match.Value, out parsed))
            {
                return $"{parsed.Major}.{parsed.Minor}.{Math.Max(parsed.Build, 0)}";
            }

            return null;
        }
        #endregion

        #region RAM getter
        /// <summary>
        /// Sequential layout keeps the fields in the order the native call fills them; dwLength
        /// must hold the struct's size before the call, which GetRamInfoGb sets.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        private struct MEMORYSTATUSEX
        {
            public uint dwLength;
            public uint dwMemoryLoad;
            public ulong ullTotalPhys;
            public ulong ullAvailPhys;
            public ulong ullTotalPageFile;
            public ulong ullAvailPageFile;
            public ulong ullTotalVirtual;
            public ulong ullAvailVirtual;
            public ulong ullAvailExtendedVirtual;
        }

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error read the failure code after a false return.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern bool GlobalMemoryStatusEx(ref MEMORYSTATUSEX lpBuffer);

        /// <summary>
        /// Tries the native call first, then WMI, and returns (0, 0) if both fail; both paths give
        /// GB with two decimals.
        /// </summary>
        private static (double totalGB, double freeGB) GetRamInfoGb()
        {
            // 1) Preferred: WinAPI GlobalMemoryStatusEx (extended; 64-bit ready)
            try
            {
                // The native call reads dwLength to check the buffer size, so the struct is
                // created with it already set.
                var status = new MEMORYSTATUSEX
                {
                    dwLength = (uint)Marshal.SizeOf(typeof(MEMORYSTATUSEX))
                };

                // On success, 17,179,869,184 bytes of total memory becomes 16.0.
                if (GlobalMemoryStatusEx(ref status))
                {
                    // ullTotalPhys / ullAvailPhys are in BYTES (can exceed 4GB -> UInt64)
                    double totalGB = Math.Round(status.ullTotalPhys / 1024.0 / 1024.0 / 1024.0, 2);
                    double freeGB = Math.Round(status.ullAvailPhys / 1024.0 / 1024.0 / 1024.0, 2);

                    return (totalGB, freeGB);
                }

                // Reached only when the call returns false; execution then continues to the WMI
                // fallback.
                var err = Marshal.GetLastWin32Error();
                Serilog.Log.Warning("GlobalMemoryStatusEx failed. Win32Error={Error}", err);
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Greška pri čitanju RAM informacija (GlobalMemoryStatusEx).");
            }

            // 2) Fallback: WMI Win32_OperatingSystem
            try
            {
                using var searcher = new ManagementObjectSearcher("SELECT TotalVisibleMemorySize, FreePhysicalMemory FROM Win32_OperatingSystem");
                using var collection = searcher.Get();

                foreach (ManagementObject mo in collection)
                {
                    // WMI reports these values in kilobytes, so two divisions by 1024 give GB:
                    // 16,777,216 KB is 16.0. Only the first instance returned is used.
                    double totalKb = Convert.ToDouble(mo["TotalVisibleMemorySize"] ?? 0);
                    double freeKb = Convert.ToDouble(mo["FreePhysicalMemory"] ?? 0);

                    double totalGB = Math.Round(totalKb / 1024.0 / 1024.0, 2);
                    double freeGB = Math.Round(freeKb / 1024.0 / 1024.0, 2);

                    return (totalGB, freeGB);
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Greška pri čitanju RAM informacija (WMI fallback).");
            }

            return (0, 0);
        }
        #endregion

        #region CPU model

        /// <summary>
        /// Pokušava da izvuče marketing naziv CPU/procesora.
        /// Prvo čita Windows registry (HARDWARE\DESCRIPTION\System\CentralProcessor\0\ProcessorNameString),
        /// a kao fallback koristi WMI: Win32_Processor.Name.
        /// </summary>
        private static string GetCpuModel()
        {
            // 1) Najpouzdaniji (x86/x64) put: registry
            try
            {
                // Only processor 0 is read; a non-blank name found here is returned trimmed, and
                // WMI is not queried.
                using var key = Microsoft.Win32.Registry.LocalMachine
                    .OpenSubKey(@"HARDWARE\DESCRIPTION\System\CentralProcessor\0");

                var name = key?.GetValue("ProcessorNameString") as string;
                if (!string.IsNullOrWhiteSpace(name))
                    return name.Trim();
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Greška pri čitanju CPU modela iz registry-ja.");
            }

            // 2) Fallback: WMI
            try
            {
                using var searcher = new ManagementObjectSearcher(
                    "SELECT Name FROM Win32_Processor");

                using var collection = searcher.Get();
                // The case-insensitive set drops duplicate names, so two sockets with the same
                // processor report one name.
                var names = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                foreach (ManagementObject mo in collection)
                {
                    var n = mo["Name"]?.ToString();
                    if (!string.IsNullOrWhiteSpace(n))
                        names.Add(n.Trim());
                }

                // Ako ima više processor entry-ja (npr. više socket-a), spoj ih u jedan ispis
                if (names.Count > 0)
                    return string.Join(" | ", names);
            }
            catch (Exception ex)
            {
                Serilog.Log.Warning(ex, "Greška pri čitanju CPU modela (WMI fallback).");
            }

            // Returned when the registry has no usable name and WMI fails or returns only blank
            // names.
            return "N/A";
        }
        #endregion

        #region Storage type getter (SSD/HDD)
        /// <summary>
        /// Best-effort pokušaj da odredimo tip storage-a za datu root putanju (npr. "C:\\" ili "D:\\").
        /// U realnom okruženju to često vraća "Unknown" (npr. VM-ovi, fake USB, drajveri). Zato imamo i heuristike.
        /// </summary>
        private static string GetStorageTypeForLogicalDrive(string rootPath)
        {
            try
            {
                // A blank root returns "Unknown" before any WMI query is made.
                if (string.IsNullOrWhiteSpace(rootPath))
                    return "Unknown";

                // Iz "D:\\" u "D:"
                string driveLetter = rootPath.TrimEnd('\\');
                // "D:\" becomes "D:", and a bare "D" gains a colon and also becomes "D:".
                if (!driveLetter.EndsWith(":") && driveLetter.Length == 1) driveLetter = driveLetter + ":";

                using var partitionSearcher = new ManagementObjectSearcher(
                    $"ASSOCIATORS OF {{Win32_LogicalDisk.DeviceID=\"{driveLetter}\"}} WHERE AssocClass = Win32_LogicalDiskToPartition"
                );

                // Walks from the logical disk to its partitions, then from each partition to its
                // physical drive; the first drive reached decides the answer, because every branch
                // inside the inner loop returns.
                foreach (ManagementObject part in partitionSearcher.Get())
                {
                    var partitionId = part["DeviceID"]?.ToString();
                    if (string.IsNullOrWhiteSpace(partitionId)) continue;

                    using var diskSearcher = new ManagementObjectSearcher(
                        $"ASSOCIATORS OF {{Win32_DiskPartition.DeviceID=\"{partitionId}\"}} WHERE AssocClass = Win32_DiskDriveToDiskPartition"
                    );

                    foreach (ManagementObject disk in diskSearcher.Get())
                    {
                        var model = (disk["Model"]?.ToString() ?? "").Trim();
                        var mediaType = (disk["MediaType"]?.ToString() ?? "").Trim();
                        var iface = (disk["InterfaceType"]?.ToString() ?? "").Trim();
                        int rotation = 0;
                        // A missing or unconvertible RotationRate leaves rotation at 0.
                        try { rotation = Convert.ToInt32(disk["RotationRate"] ?? 0); } catch { }

                        // NVMe heuristic
                        if (model.Contains("NVME", StringComparison.OrdinalIgnoreCase) ||
                            model.Contains("NVMe", StringComparison.OrdinalIgnoreCase) ||
                            mediaType.Contains("NVMe", StringComparison.OrdinalIgnoreCase) ||
                            iface.Equals("NVMe", StringComparison.OrdinalIgnoreCase))
                        {
                            // NVMe in the model or media type, in any case, or an NVMe interface,
                            // wins before rotation rate is considered.
                            return "NVMe";
                        }

                        // Ako RotationRate nije postavljen (0 nije pouzdano), pokušaj MediaType/Model
                        if (rotation == 0)
                        {
                            // With rotation 0 and any model or media text present, the keyword
                            // guess decides and defaults to "Unknown".
                            if (!string.IsNullOrWhiteSpace(mediaType) || !string.IsNullOrWhiteSpace(model))
                                return GuessFromText(model, mediaType, iface, "Unknown"); // bez RotationRate tekst ne razlikuje HDD od SSD
                        }

                        // Any positive rotation rate is taken to mean a spinning disk.
                        if (rotation > 0)
                            return "HDD";

                        // Reached when both model and media type are blank with rotation 0, or
                        // when rotation is negative; in those cases only the interface text can
                        // match a keyword.
                        return GuessFromText(model, mediaType, iface, "Unknown");
                    }
                }
            }
            catch (Exception ex)
            {
                Serilog.Log.Debug(ex, "GetStorageTypeForLogicalDrive fallback.");
            }

            // Returned when no partition or drive is found, or when a WMI call throws.
            return "Unknown";
        }

        private static string GuessFromText(string model, string mediaType, string iface, string fallback)
        {
            // The three fields are joined and lowercased, so a keyword in any one of them counts.
            // The checks run in order and the first match wins: interface "USB" with model "Flash
            // Disk" gives "External", not "Flash".
            string txt = $"{model}|{mediaType}|{iface}".ToLowerInvariant();

            if (txt.Contains("nvme")) return "NVMe";
            if (txt.Contains("ssd") || txt.Contains("solid state")) return "SSD";
            // For SCSI, SAS or SATA text, only an explicit hdd marker returns a result here;
            // otherwise the checks go on to usb and flash.
            if (txt.Contains("scsi") || txt.Contains("sas") || txt.Contains("sata"))
            {
                // SCSI/SAS(SATA) u tekstu nije garant, ali često je server/VM flash.
                if (txt.Contains("hdd")) return "HDD";
                if (txt.Contains("ssd")) return "SSD";
            }
            if (txt.Contains("usb")) return "External";
            if (txt.Contains("flash")) return "Flash";

            return fallback;
        }
        #endregion


        #region Cache state
        // Cache state: avoid re-sending GetClientInfo for the same agent unless something relevant changes.
        // Note: cached per-process only (resets on service restart).
        private static readonly ConcurrentDictionary<string, ClientInfoSignature> _lastClientInfo = new(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Record equality compares all six members by value, and the == check in
        /// UpdateClientsTableAsync relies on that.
        /// </summary>
        private sealed record ClientInfoSignature(
            string HotelierVerzija,
            string ClientVerzija,
            string AgentVerzija,
            int BrojNef,
            int BrojSoba,
            // Include last backup date so we still send a row when backup size / time changes,
            // even if the other fields stay the same.
            DateTime? LastBackupDate
        );
        #endregion

        #region Datetime

        /// <summary>
        /// Expects a name ending in _dd_MM_yyyy_HH_mm_ss.zip, with the extension matched in any
        /// case; any other name returns null, and the caller then uses the file's write time.
        /// </summary>
        private static DateTime? TryParseZipTimestampUtc(string fileName)
        {
            var m = Regex.Match(fileName, @"_(\d{2})_(\d{2})_(\d{4})_(\d{2})_(\d{2})_(\d{2})\.zip$", RegexOptions.IgnoreCase);
            if (!m.Success) return null;

            // int.Parse cannot fail here, because each group matched exactly two or four digits.
            int day = int.Parse(m.Groups[1].Value);
            int month = int.Parse(m.Groups[2].Value);
            int year = int.Parse(m.Groups[3].Value);
            int hour = int.Parse(m.Groups[4].Value);
            int min = int.Parse(m.Groups[5].Value);
            int sec = int.Parse(m.Groups[6].Value);

            // formatName uses DateTime.Now.ToString(...) => local time
            try
            {
                // Out-of-range parts, such as month 13 or day 31 in month 02, make the constructor
                // throw and the method return null; valid values are read as local time and
                // converted with the machine's time zone rules.
                var local = new DateTime(year, month, day, hour, min, sec, DateTimeKind.Local);
                return local.ToUniversalTime();
            }
            catch
            {
                return null;
            }
        }
        #endregion
    }
}
