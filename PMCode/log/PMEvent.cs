/*
 * Holds one timed activity of a sample, with its name, start, optional end and result strings, and
 * derives its duration from those times.
 */
using Newtonsoft.Json;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Dynamic;


namespace PMCode.log
{
    /// <summary>
    /// Base Process Mining Event or Activity
    /// </summary>
    [Serializable]
    public class PMEvent : PMObject
    {
        public string SampleId { get; set; }

        public string ActivityName { get; set; }

        public DateTime Start { get; set; }

        public DateTime? End { get; set; }

        public List<string> Results { get; set; } = new List<string>();

        public TimeSpan getDuration()
        {
            // An event without an End counts as zero duration, and an End earlier than Start gives
            // a negative span.
            return End.HasValue ? End.Value - Start : TimeSpan.Zero;
        }
    }
}
