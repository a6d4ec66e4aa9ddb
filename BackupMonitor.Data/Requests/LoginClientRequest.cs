/*
 * Client login payload made of an optional Guid key and a Test flag that defaults to false.
 */
namespace BackupMonitor.Data.Requests;

public record LoginClientRequest(Guid? Key = null, bool Test = false);
