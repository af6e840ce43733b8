/*
 * Builds lightweight references to events in a process log and resolves them back through that
 * log. A reference names the event by sample id and by index in that sample's trace. The
 * FromPMEvent overloads find the index by scanning the trace, while FromEvent copies only the
 * timing and leaves the index unset.
 */
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization.Json;

namespace PMCode.models
{
    [Serializable]
      public class PMEventReference
    {

         /// <summary>
         /// -1 marks a reference whose index was never located.
         /// </summary>
         public int position { get; set; } = -1;
         public string SampleId { get; set; }
         public DateTime Start { get; set; }
         public TimeSpan Duration { get; set; }

         /// <summary>
         /// Indexes the trace's events directly, so position must come from a FromPMEvent lookup.
         /// </summary>
         public PMEvent getEvent(IPMLog log)
         {
             return log.getTracebyId(SampleId).Events[position];
         }

         public static  IEnumerable<PMEventReference> FromPMEvent(IEnumerable<PMEvent> eventos,IPMLog log)
         {
             var result = new List<PMEventReference>();
             foreach (var e in eventos)
             {
                 // An event with no matching trace entry adds a null to the list.
                 result.Add(FromPMEvent(e.SampleId, e.ActivityName, e.Start, log));
             }
             return result;

         }
         /// <summary>
         /// No log is read here, so position is left at -1.
         /// </summary>
         public static PMEventReference FromEvent(PMEvent e)
         {
             return new PMEventReference()
             {
                Duration=e.getDuration(), SampleId=e.SampleId, Start=e.Start
             };
        }
        public static IEnumerable<PMEventReference> FromEvent(IEnumerable<PMEvent> eventos)
         {
             var result = new List<PMEventReference>();
             foreach (var e in eventos)
             {
                 result.Add(new PMEventReference() { Duration = e.getDuration(), SampleId = e.SampleId, Start = e.Start });
             }
             return result;

         }
        public static PMEventReference FromPMEvent(String sampleid, String ActivityName, DateTime start,IPMLog log)
        {
            PMTrace t=log.getTracebyId(sampleid);
            if (t != null)
            {
                for (int p = 0; p < t.Events.Count; p++)
                {
                    // The first event whose start and activity name both match wins; for example,
                    // two events with the same start but different activities are told apart by
                    // name.
                    if (t.Events[p].Start == start && t.Events[p].ActivityName == ActivityName)
                    {
                        return new PMEventReference() { position = p, SampleId=t.SampleId, Duration=t.Events[p].getDuration(),Start=t.Events[p].Start };
                    }
                }
            }
            return null;
        }
        public static PMEventReference FromPMEvent(string sampleid, DateTime st, IPMLog log)
        {
            PMTrace t = log.getTracebyId(sampleid);
            if (t != null)
            {
                for (int p = 0; p < t.Events.Count; p++)
                {
                    // Only the start time is compared, so when several events share a start, the
                    // lowest index is returned.
                    if (t.Events[p].Start == st)
                    {
                        return new PMEventReference() { position = p, SampleId = t.SampleId, Duration = t.Events[p].getDuration(), Start = t.Events[p].Start };
                    }
                }
            }
            return null;
        }

    }
}
