/*
 * Points at a transition between groups of origin and end events, either holding the event arrays
 * or only a copied trace id and boundary times. The start is the moment the origin side finishes
 * and the end is when the end side begins.
 */
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;
using Telvatia.Utils.Metadata;

namespace PMCode.core.algorithm.palia.ipalia
{
    public class PMTransitionPointer
    {
        protected PMEvent[] OriginEvent { get; set; } = null;
        protected PMEvent[] EndEvent { get; set; } = null;
        protected string IdTrace { get; set; } = null;
        protected DateTime From { get; set; } = default;
        protected DateTime To { get; set; } = default;

        public virtual Tuple<PMEvent[], PMEvent[]> getTransition()
        {
            return new Tuple<PMEvent[], PMEvent[]>(OriginEvent, EndEvent);
        }

        public virtual string getTraceId()
        {
            if (IdTrace != null) return IdTrace;
            else if (OriginEvent != null) return OriginEvent.First().SampleId;
            return null;
        }

        public virtual DateTime? getStart()
        {
            if (From!=default) return From;
            else if (OriginEvent != null) return OriginEvent.Select(o => o.End).Max();

            return null;
        }

        /// <summary>
        /// The transition ends at the earliest Start of the end events.
        /// </summary>
        public virtual DateTime? getEnd()
        {
            if (To != default) return To;
            else if (EndEvent != null) return EndEvent.Select(o => (DateTime?)o.Start).Min();

            return null;
        }

        public static PMTransitionPointer CreateFromPMTransition(PMEvent[] origin, PMEvent[] end)
        {
            return new PMTransitionPointer()
            {
                OriginEvent = origin,
                EndEvent = end
            };
        }

        public static PMTransitionPointer CreateOnlyTraceRegistry(PMEvent[] origin, PMEvent[] end)
        {
            // Keeps only the trace id; getStart and getEnd then return null and getTransition
            // returns two null arrays.
            return new PMTransitionPointer()
            {
                IdTrace = origin.First().SampleId
            };
        }

        public static PMTransitionPointer CreateIPMLogPointer(PMEvent origin, PMEvent end)
        {
            // Reading origin.End.Value throws when the origin event has no End.
            return new PMTransitionPointer()
            {
                IdTrace = origin.SampleId,
                From = origin.End.Value,
                To = end.Start
            };
        }

        public DynamicMetaData Stats { get; set; } = new DynamicMetaData();
    }



    public class PMTransitionPointerCollection
    {
        public List<PMTransitionPointer> Transitions { get; set; } = new List<PMTransitionPointer>();
        public DynamicMetaData Stats { get; set; } = new DynamicMetaData();

        public PMTransitionPointerCollection()
        {
        }

        public PMTransitionPointerCollection(params PMTransitionPointer[] transitions)
        {
            Transitions.AddRange(transitions);
        }
    }
}
