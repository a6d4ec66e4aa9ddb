/*
 * Minimal result record with a Flag that defaults to false and an optional Message.
 */
namespace BackupMonitor.Data.Responses;

public record SimpleResponse(bool Flag = false, string? Message = null);
