/*
 * Keeps live backup-run progress in a process-wide dictionary keyed by run label, each run holding
 * an ordered list of steps. InitProgress builds or replaces a run; the update methods look up the
 * run and then the step by key, return silently if either is missing, change it in place and raise
 * OnProgressChanged. Step state and sub-stage changes also recompute Percent through CalcPercent,
 * while phase and running-flag changes only refresh the timestamp.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace BackupMonitor.Service.Helper;

public static class GlobalneProgress
{
    public enum StepState { Pending, Running, Done, Skipped, Error }
    public enum StepSub   { None, Dump, Zip, Upload }

    public sealed class StepInfo
    {
        public StepInfo(string key, string label, StepState state = StepState.Pending)
        {
            Key = key;
            Label = label;
            State = state;
        }

        public string Key { get; init; }
        public string Label { get; set; }
        public StepState State { get; set; }

        public bool SupportsDump   { get; set; } = true;
        public bool SupportsZip    { get; set; } = true;
        public StepSub Sub         { get; set; } = StepSub.None;
        /// <summary>
        /// Unlike Sub, which can be set back to None, this only moves forward and drives the
        /// partial credit of a running step.
        /// </summary>
        public StepSub LastReachedSub { get; set; } = StepSub.None;

        /// <summary>
        /// Left at the bool default of false, so Upload is the only sub-stage that is off unless
        /// set.
        /// </summary>
        public bool SupportsUpload { get; set; }
    }

    public sealed class RunProgress
    {
        public int Percent { get; set; }
        public bool IsRunning { get; set; }
        public string Phase { get; set; } = string.Empty;
        public List<StepInfo> Steps { get; } = [];
        public DateTime UpdatedUtc { get; set; } = DateTime.UtcNow;
    }

    /// <summary>
    /// Case-insensitive keys mean "Db1" and "db1" address the same run.
    /// </summary>
    public static ConcurrentDictionary<string, RunProgress> ProgressByLabel { get; }
        = new(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Carries no arguments, so subscribers must re-read ProgressByLabel to see what changed.
    /// </summary>
    public static event Action? OnProgressChanged;

    public static void InitProgress(string label, IEnumerable<StepInfo> steps, string? phase = null, bool isRunning = true)
    {
        var p = new RunProgress
        {
            IsRunning = isRunning,
            Phase = phase ?? string.Empty
        };
        p.Steps.AddRange(steps);
        p.Percent = CalcPercent(p);
        // The indexer overwrites any existing run under this label, discarding its previous steps.
        ProgressByLabel[label] = p;
        OnProgressChanged?.Invoke();
    }

    public static void UpdateStepState(string label, string key, StepState state, string? labelOverride = null)
    {
        if (!ProgressByLabel.TryGetValue(label, out var p)) return;
        // With duplicate keys only the first matching step is updated.
        var s = p.Steps.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        if (s is null) return;
        if (!string.IsNullOrWhiteSpace(labelOverride))
            s.Label = labelOverride!;
        s.State = state;
        p.UpdatedUtc = DateTime.UtcNow;
        p.Percent = CalcPercent(p);
        OnProgressChanged?.Invoke();
    }
    
    public static void UpdateStepSub(string label, string key, StepSub sub)
    {
        if (!ProgressByLabel.TryGetValue(label, out var p)) return;
        var s = p.Steps.FirstOrDefault(x => string.Equals(x.Key, key, StringComparison.OrdinalIgnoreCase));
        if (s is null) return;

        s.Sub = sub;

        if (sub != StepSub.None)
        {
            // For example, after Zip has been reached, a later call with Dump leaves
            // LastReachedSub at Zip.
            if (SubOrder(sub) > SubOrder(s.LastReachedSub))
                s.LastReachedSub = sub;
        }

        p.UpdatedUtc = DateTime.UtcNow;
        p.Percent = CalcPercent(p);
        OnProgressChanged?.Invoke();
    }

    public static void UpdatePhase(string label, string phase)
    {
        if (!ProgressByLabel.TryGetValue(label, out var p)) return;
        // Percent is not recomputed here because it depends only on steps.
        p.Phase = phase;
        p.UpdatedUtc = DateTime.UtcNow;
        OnProgressChanged?.Invoke();
    }

    public static void MarkRunning(string label, bool running)
    {
        if (!ProgressByLabel.TryGetValue(label, out var p)) return;
        p.IsRunning = running;
        p.UpdatedUtc = DateTime.UtcNow;
        OnProgressChanged?.Invoke();
    }

    public static void ClearProgressFor(string label)
    {
        ProgressByLabel.TryRemove(label, out _);
        // Fires even when no entry for the label existed.
        OnProgressChanged?.Invoke();
    }

    private static int CalcPercent(RunProgress p)
    {
        // Avoids dividing by zero for a run with no steps.
        if (p.Steps.Count == 0) return 0;

        double totalStepsCount = p.Steps.Count;
        double completedPoints = 0.0; // 1.0 za krok done/skip, delimično za running+sub

        foreach (var s in p.Steps)
        {
            if (s.State is StepState.Done or StepState.Skipped)
            {
                completedPoints += 1.0;
                continue;
            }

            if (s.State == StepState.Running)
            {
                int parts = SubPartsCount(s);
                // A running step with no supported sub-stages adds nothing.
                if (parts > 0)
                {
                    // Only the sub-stages the step supports are counted, so with Dump off,
                    // reaching Zip is part 1 of Zip and Upload.
                    var reachedOrder = new[] { (s.SupportsDump, 1), (s.SupportsZip, 2), (s.SupportsUpload, 3) }
                        .Count(x => x.Item1 && x.Item2 <= SubOrder(s.LastReachedSub));
                    // The 0.999 cap keeps a running step below a finished one, so all three of
                    // three parts reached gives 0.999, not 1.
                    var stepFrac = Math.Clamp((double)reachedOrder / parts, 0.0, 0.999);
                    completedPoints += stepFrac;
                }
            }
        }

        // With 4 steps, one Done and one Running at 2 of 3 parts, (1 + 0.667) / 4 × 100 = 41.67,
        // floored to 41.
        int percent = (int)Math.Floor((completedPoints / totalStepsCount) * 100.0);
        return Math.Clamp(percent, 0, 100);
    }
    /// <summary>
    /// None maps to 0, so any real stage counts as progress over it.
    /// </summary>
    private static int SubOrder(StepSub sub) => sub switch
    {
        StepSub.Dump   => 1,
        StepSub.Zip    => 2,
        StepSub.Upload => 3,
        _              => 0
    };

    private static int SubPartsCount(StepInfo s)
    {
        int n = 0;
        if (s.SupportsDump) n++;
        if (s.SupportsZip)  n++;
        if (s.SupportsUpload)   n++;
        return n;
    }
}
