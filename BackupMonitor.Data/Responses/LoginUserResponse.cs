/*
 * Same shape as the client login result, except that the Client slot holds a User.
 */
using BackupMonitor.Data.Models;

namespace BackupMonitor.Data.Responses;

public record LoginUserResponse(bool Flag = false, string? Message = null, string? Token = null, User? Client = null);
