using System;
using PMCode.log;

namespace PMCode.Tests
{
    /// <summary>Small logs built in memory, the way the loaders fill a PMLog.</summary>
    public static class SampleLogs
    {
        /// <summary>One trace per string; activities 10 minutes apart, each lasting 5 minutes.</summary>
        public static PMLog Sequences(params string[] traces)
        {
            var log = new PMLog { CorpusId = "small" };
            int c = 0;
            foreach (var tr in traces)
            {
                c++;
                var t0 = new DateTime(2020, 1, c, 8, 0, 0);
                int i = 0;
                foreach (var a in tr.Split(' '))
                {
                    var s = t0.AddMinutes(10 * i++);
                    log.InsertEventByStartTime(new PMEvent { SampleId = "c" + c, ActivityName = a, Start = s, End = s.AddMinutes(5) });
                }
            }
            return log;
        }

        /// <summary>Three traces: A, then B (20 min) and C overlapping, then D.</summary>
        public static PMLog Parallel()
        {
            var log = new PMLog { CorpusId = "par" };
            for (int c = 1; c <= 3; c++)
            {
                var t0 = new DateTime(2020, 1, c, 8, 0, 0);
                log.InsertEventByStartTime(new PMEvent { SampleId = "p" + c, ActivityName = "A", Start = t0, End = t0.AddMinutes(5) });
                log.InsertEventByStartTime(new PMEvent { SampleId = "p" + c, ActivityName = "B", Start = t0.AddMinutes(10), End = t0.AddMinutes(30) });
                log.InsertEventByStartTime(new PMEvent { SampleId = "p" + c, ActivityName = "C", Start = t0.AddMinutes(12 + c), End = t0.AddMinutes(25) });
                log.InsertEventByStartTime(new PMEvent { SampleId = "p" + c, ActivityName = "D", Start = t0.AddMinutes(40), End = t0.AddMinutes(45) });
            }
            return log;
        }
    }
}
