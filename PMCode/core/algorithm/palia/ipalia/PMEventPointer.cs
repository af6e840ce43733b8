/*
 * Points at an event occurrence either through the PMEvent itself or through a copied trace id,
 * start and duration; the getters use whichever source was filled.
 */
using System;
using System.Collections.Generic;
using PMCode.log;
using Telvatia.Utils.Metadata;

namespace PMCode.core.algorithm.palia.ipalia
{
    public class PMEventPointer
    {
        protected PMEvent RawEvent { get; set; } = null;
        protected string IdTrace { get; set; } = null;
        protected DateTime Start { get; set; } = default;
        protected TimeSpan Duration { get; set; } = default;

        /// <summary>
        /// A set raw event takes precedence over the stored Duration, which otherwise stays zero.
        /// </summary>
        public virtual TimeSpan getDuration()
        {
            if (RawEvent != null) return RawEvent.getDuration();
            else return Duration;
        }

        public virtual PMEvent getEvent()
        {
            return RawEvent;
        }

        public virtual string getTraceId()
        {
            if (IdTrace != null) return IdTrace;
            else if (RawEvent != null) return RawEvent.SampleId;

            return null;
        }

        public virtual DateTime? getStart()
        {
            // Start is tested against default(DateTime), so a stored start equal to that value
            // falls through to the raw event or to null.
            if (Start != default) return Start;
            else if (RawEvent != null) return RawEvent.Start;

            return null;
        }



        /// <summary>
        /// The three factories differ in what they keep: the whole event, only its SampleId, or its
        /// SampleId, start and duration without the event.
        /// </summary>
        public static PMEventPointer CreateFromPMEvent(PMEvent ev)
        {
            return new PMEventPointer()
            {
                RawEvent = ev
            };
        }

        public static PMEventPointer CreateOnlyTraceRegistry(PMEvent ev)
        {
            return new PMEventPointer()
            {
                IdTrace = ev.SampleId
            };
        }

        public static PMEventPointer CreateIPMLogPointer(PMEvent ev)
        {
            return new PMEventPointer()
            {
                IdTrace = ev.SampleId,
                Start = ev.Start,
                Duration = ev.getDuration()
            };
        }

        public DynamicMetaData Stats { get; set; } = new DynamicMetaData();
    }



    public class PMEventPointerCollection
    {
        public List<PMEventPointer> Events { get; set; } = new List<PMEventPointer>();
        public DynamicMetaData Stats { get; set; } = new DynamicMetaData();

        public PMEventPointerCollection(params PMEventPointer[] events)
        {
            Events.AddRange(events);
        }
    }
}
