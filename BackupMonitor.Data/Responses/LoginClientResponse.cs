/*
 * Login result holding a success Flag, an optional message and token, and the Client.
 */
using BackupMonitor.Data.Models;

namespace BackupMonitor.Data.Responses;

public record LoginClientResponse(bool Flag = false, string? Message = null, string? Token = null, Client? Client = null);
