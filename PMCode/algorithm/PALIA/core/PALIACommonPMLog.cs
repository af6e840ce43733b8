using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.log;

namespace PMCode.algorithm.PALIA.core
{
    public class PALIACommonPMLog
    {
        public static IPMLog HomogeinizaEntradaPMLog(IPMLog res, bool start = true, bool end = true)
        {
            foreach (PMTrace d in res.IterateTraces())
            {
                // comprobamos que la traza comience con una actividad @Start, si no creamos dicha actividad como actividad previa

                if (start && d.Events.Count > 0 && !d.Events[0].ActivityName.Equals("@Start"))
                {
                    // The synthetic @Start is inserted at index 0 and ends one second before the
                    // first event starts. For a first event at 10:00:00 it spans 09:59:00 to
                    // 09:59:59. Its Results carry the first activity name, so the expression on
                    // the first transition names the real first activity.
                    d.Insert( new PMEvent()
                    {
                        SampleId = d.SampleId,
                        ActivityName = "@Start",
                        Results = new List<string>() { d.Events[0].ActivityName },
                        Start = d.Events[0].Start.Subtract(new TimeSpan(0, 1, 0)),
                        End = d.Events[0].Start.Subtract(new TimeSpan(0, 0, 1)),
                    }, 0 );
                }

                // comprobamos que la traza finalice con una actividad @End, si no creamos dicha actividad como actividad posterior
                if (end && d.Events.Count > 0 && !d.Events.Last().ActivityName.Equals("@End"))
                {
                    // With an empty trace neither synthetic event is added, so emax keeps its
                    // MinValue start only while events exist.
                    DateTime emax = DateTime.MinValue;
                    // Si una actividad acaba indefinida se le asigna la fecha y hora actual para crear @end.
                    // obtenemos la actividad con fecha más lejana.
                    foreach (PMEvent ev in d.Events) {
                        // An open-ended event (End equal to DateTime.MaxValue or not set) is
                        // closed here at the current time. This writes into the trace itself, so
                        // the change outlives this method.
                        if (ev.End == DateTime.MaxValue || ev.End == null) ev.End = DateTime.Now; // si una actividad no ha terminado, le ponemos la hora actual.
                        if (emax < ev.End) emax = ev.End.Value;
                    }
                    // @End starts one second after the latest End of any event, not the last one
                    // in list order. With a latest End of 12:00:00 it spans 12:00:01 to 12:00:02.
                    d.Append(new PMEvent()
                    {
                        SampleId = d.SampleId,
                        ActivityName = "@End",
                        Start = emax.Add(new TimeSpan(0, 0, 1)),
                        End = emax.Add(new TimeSpan(0, 0, 2)),
                    });
                }
            }
            // The traces are changed in place, and the same log object is returned.
            return res;
        }

    }
}
