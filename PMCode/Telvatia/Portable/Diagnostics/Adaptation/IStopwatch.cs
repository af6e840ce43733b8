using System;

namespace Telvatia.Portable.Diagnostics.Adaptation
{
    /// <summary>
    /// Mirrors the System.Diagnostics.Stopwatch instance members so timing can be supplied through
    /// an interface.
    /// </summary>
    interface IStopwatch
    {
        void Reset();
        //
        // Summary:
        //     Gets a value indicating whether the System.Diagnostics.Stopwatch timer is running.
        bool IsRunning { get; }
        //
        // Summary:
        //     Gets the total elapsed time measured by the current instance, in timer ticks.
        long ElapsedTicks { get; }
        //
        // Summary:
        //     Gets the total elapsed time measured by the current instance, in milliseconds.
        long ElapsedMilliseconds { get; }
        //
        // Summary:
        //     Gets the total elapsed time measured by the current instance.
        TimeSpan Elapsed { get; }
        //
        // Summary:
        //     Stops time interval measurement, resets the elapsed time to zero, and starts
        //     measuring elapsed time.
        void Restart();
        //
        // Summary:
        //     Starts, or resumes, measuring elapsed time for an interval.
        void Start();
        //
        // Summary:
        //     Stops measuring elapsed time for an interval.
        void Stop();
    }

    interface IStopwatchFactory
    {
        IStopwatch Create();
    }

    /// <summary>
    /// Covers Stopwatch's static members; Frequency gives ticks per second for converting
    /// GetTimestamp values.
    /// </summary>
    interface IStopwatchStatic
    {
        long Frequency { get; }
        bool IsHighResolution { get; }

        long GetTimestamp();
    }
}
