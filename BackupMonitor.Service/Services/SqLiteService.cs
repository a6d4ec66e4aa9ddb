/*
 * Writes a text dump of a SQLite database by running the executable in sqliteExe with the database
 * path and .dump, copying its standard output line by line into outputSqlFile, and throwing with
 * the captured standard error when the process exits with a nonzero code.
 */
using System;

namespace BackupMonitor.Service.Services
{
	public class SqLiteService
	{
		public static async Task DumpSqliteAsync(string sqliteExe, string dbPath, string outputSqlFile,
											 CancellationToken ct = default)
		{
			var psi = new System.Diagnostics.ProcessStartInfo
			{
				FileName = sqliteExe,
				ArgumentList = { dbPath, ".dump" },
				RedirectStandardOutput = true,
				RedirectStandardError = true,
				UseShellExecute = false,
				CreateNoWindow = true
			};

			using var proc = System.Diagnostics.Process.Start(psi)!;
			// Cancelling kills the dump, so it does not keep running after the method throws.
			using var kill = ct.Register(() => { try { proc.Kill(true); } catch { } });
			// CreateText replaces any existing file at outputSqlFile.
			using var outFile = File.CreateText(outputSqlFile);

			// async streaming output (no giant string buffer)
			var readTask = Task.Run(async () =>
			{
				while (!proc.StandardOutput.EndOfStream)
				{
					var line = await proc.StandardOutput.ReadLineAsync();
					if (line != null)
						await outFile.WriteLineAsync(line);
				}
			}, ct);

			// Standard error is drained alongside standard output so neither pipe fills up and
			// stalls the process.
			var stdErrTask = proc.StandardError.ReadToEndAsync();

			await Task.WhenAll(readTask, stdErrTask);
			await proc.WaitForExitAsync(ct);

			if (proc.ExitCode != 0)
				throw new InvalidOperationException($"sqlite3 dump failed: {stdErrTask.Result}");
		}
	}
}
