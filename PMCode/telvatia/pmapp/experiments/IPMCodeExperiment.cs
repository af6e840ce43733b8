/*
 * Describes an experiment record: its type, ID, name, start, end and last-alive times, and a
 * status with its literal text. Status changes are reported through a delegate that carries both
 * the status and the text.
 */
using System;

namespace telvatia.pmapp.experiments
{
    public delegate void StatusChangedEventHandler(StatusValues status, string literal);

    public interface IPMCodeExperiment
    {
        string ExperimentType { get; set; }
        string ExperimentId { get; set; }
        string ExperimentName { get; set; }
        DateTime StartTime { get; set; }
        DateTime EndTime { get; set; }
        DateTime LastAlive { get; set; }
        StatusValues Status { get; set; }
        string LiteralStatus { get; set; }

    }

    public enum StatusValues
    {
        Created,
        Running,
        Done,
        Error
    }
}
