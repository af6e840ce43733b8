using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Serialization;
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.Models.Enhancement;

namespace PMCode.core.logclases
{
    public class SimulatedLog : PMLog
    {
        public iTPAModel tpa
        {
            get;
            set;
        }
        public TimeSpan InstancesPeriodicity
        {
            get;
            set;
        } = new TimeSpan(0, 10, 0);
        public DateTime From
        {
            get;
            set;
        } = DateTime.Now;
        public TimeSpan SimulationTime
        {
            get;
            set;
        } = new TimeSpan(30, 0, 0, 0);
        public TimeSpan ActivitySeparation
        {
            get;
            set;
        } = new TimeSpan(0, 0, 1);

        /// <summary>
        /// The seed comes only from the current millisecond, so there are only 1000 distinct seeds.
        /// </summary>
        Random rnd = new Random(DateTime.Now.Millisecond);

        public SimulatedLog(iTPAModel model)
        {
            tpa = model;
            this.CorpusId = model.Name;
        }

        public void InitSimulation()
        {
            ClearTraces();
            // Cases start at From and then every InstancesPeriodicity, stopping before From +
            // SimulationTime. With the defaults, 30 days / 10 min = 4320 traces.
            // InstancesPeriodicity must be positive, or the loop never ends.
            for (var ct = From; ct < From.Add(SimulationTime); ct = ct.Add(InstancesPeriodicity))
            {
                addTrace(SimulateTraceFromModel(tpa, ct));
            }
        }



        /// <summary>
        /// Obtains a random value from a normal distribution
        /// </summary>
        /// <param name="mean">mean of the distribution</param>
        /// <param name="standard_deviation">standard deviation</param>
        /// <returns></returns>
        public double NextGaussian(double mean, double standard_deviation)
        {
            return mean + NextGaussian() * standard_deviation;
        }

        /// <summary>
        /// Obtains a random value from a standard normal distribution
        /// </summary>
        /// <returns></returns>
        public double NextGaussian()
        {
            double v1, v2, s;
            do
            {
                v1 = 2.0 * rnd.NextDouble() - 1.0;
                v2 = 2.0 * rnd.NextDouble() - 1.0;
                s = v1 * v1 + v2 * v2;
            } while (s >= 1.0 || s == 0);

            // For example, v1 = 0.5 and v2 = 0.5 give s = 0.5. The factor is then sqrt(-2·ln 0.5 /
            // 0.5) ≈ 1.665, so the result is ≈ 0.833.
            s = Math.Sqrt((-2.0 * Math.Log(s)) / s);

            return v1 * s;
        }

        /// <summary>
        /// Obtains a random value from a normal distribution that lies between a minimum and a maximum
        /// </summary>
        /// <param name="mean">mean of the distribution</param>
        /// <param name="standard_deviation">standard deviation</param>
        /// <param name="min">min value</param>
        /// <param name="max">max value</param>
        /// <returns></returns>
        public double NextGaussian(double mean, double standard_deviation, double min, double max)
        {
            double res = 0;
            // Values are redrawn until one falls within [min, max], so min must not exceed max. A
            // range far out in the tail can take many draws.
            do
                res = NextGaussian(mean, standard_deviation);
            while (res < min || res > max);
            return res;
        }

        /// <summary>
        /// Creates a random duration of the node from its values
        /// </summary>
        /// <param name="nod"></param>
        /// <returns></returns>
        private TimeSpan getSimulatedDurationFromNode(TPATemplate.Node nod)
        {
            var node = new ColouredTPAElement(nod.Metadata);
            double med = node.getStat("StatDurationMedian");
            double std = node.getStat("StatDurationStandardDeviation");
            double max = node.getStat("StatDurationMax");
            double min = node.getStat("StatDurationMin");
            // With no standard deviation available, the median is used as a fixed duration.
            if (Double.IsNaN(std))
                return TimeSpan.FromMinutes(med);
            // The duration statistics are taken as minutes.
            return TimeSpan.FromMinutes(NextGaussian(med, std, min, max));
        }


        /// <summary>
        /// Selects a transition according to its probability among a colection of transitions
        /// </summary>
        /// <param name="nt"></param>
        /// <returns></returns>
        private TPATemplate.NodeTransition SelectRndNodeTransition(IEnumerable<TPATemplate.NodeTransition> nt)
        {
            // A single transition is returned without reading its execution statistics.
            if (nt.Count() == 1)
                return nt.First();
            List<TPATemplate.NodeTransition> trans = nt.ToList();
            List<double> execs = trans.Select(s => new ColouredTPAElement(s.Metadata).getStat("StatExecutionsNumber")).ToList();
            // Execution counts are truncated to int, so fractional counts lose weight.
            var maxN = (int)execs.Sum();
            // ranNum lies in [0, maxN - 1]. The loop returns the first transition whose running
            // count total exceeds ranNum.
            var ranNum = rnd.Next(0, maxN);
            for (int i = 0; i < execs.Count; i++)
            {
                ranNum -= (int)execs[i];
                if (ranNum < 0)
                    return trans[i];
            }
            // Reached only if the counts never cover ranNum, for example when every count is zero.
            return trans.Last();
        }



        /// <summary>
        /// Creates a random trace of the process description model
        /// </summary>
        /// <param name="m">Process model</param>
        /// <param name="time">Start time of the simulated instance</param>
        /// <returns></returns>
        private PMTrace SimulateTraceFromModel(iTPAModel m, DateTime time)
        {
            PMTrace trace = new PMTrace() { SampleId = Guid.NewGuid().ToString("N") };
            TPATemplate tpat = m.getTPATemplate();
            // The walk starts at the starting node named "@Start". If there is none, startNode is
            // null.
            var startNode = tpat.getStartingNodes().Where(n => n.Name == "@Start").FirstOrDefault();
            List<TPATemplate.Node> CurrentTPANodes = new List<TPATemplate.Node>() { startNode };

            // The walk stops once the first node of the current set is final. That final node is
            // emitted after the loop.
            while (!CurrentTPANodes.First().IsFinalNode)
            {
                DateTime curTime = time;
                // maxEndTime tracks the latest end plus ActivitySeparation among this step's
                // events. The next step starts there.
                DateTime maxEndTime = DateTime.MinValue;
                foreach (TPATemplate.Node node in CurrentTPANodes)
                {
                    //get the random duration of the event
                    PMEvent nextEvent = new PMEvent()
                    {
                        SampleId = trace.SampleId,
                        ActivityName = node.Name,
                        Start = curTime,
                    };
                    nextEvent.End = nextEvent.Start.Add(getSimulatedDurationFromNode(node));
                    //calculate the value to set the start of the next event
                    DateTime maxT = nextEvent.End.Value.Add(ActivitySeparation);
                    if (maxT > maxEndTime)
                        maxEndTime = maxT;


                    trace.InsertByStartTime(nextEvent);
                }
                // The next nodes follow the transition taken from the whole current set.
                var trans = tpat.getExclusiveTransitionsfromSourceNodes(CurrentTPANodes.Select(l => l.Id).ToList());
                var currentTran = SelectRndNodeTransition(trans);
                CurrentTPANodes = currentTran.getEndNodes(tpat);
                time = maxEndTime;
            }
            var FinalNode = CurrentTPANodes.First();
            PMEvent EndEvent = new PMEvent()
            {
                SampleId = trace.SampleId,
                ActivityName = FinalNode.Name,
                Start = time,
            };
            // The final node also gets a simulated duration, so the trace ends after that
            // duration.
            EndEvent.End = EndEvent.Start.Add(getSimulatedDurationFromNode(FinalNode));
            trace.InsertByStartTime(EndEvent);
            return trace;
        }
    }
}
