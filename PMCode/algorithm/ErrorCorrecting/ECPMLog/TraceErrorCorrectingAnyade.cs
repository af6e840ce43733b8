/*
 * Implements an insertion correction, an action that adds one named activity at a position in a
 * trace and scores the change. The constructor builds the event with placeholder times. Correct
 * then clones the source trace and gives the new event times derived from its neighbours and the
 * requested duration. It inserts the event by start time and repeatedly nudges times until no
 * event ends before it starts or overlaps the next. The penalization comes from an optional
 * pattern-based function and is zero without one.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using PMCode.algorithm.ErrorCorrecting.ECPMLog.Operations;
using PMCode.log;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog
{
    [Serializable]
    public class TraceErrorCorrectingAnyade : PMLogCorrectingAction
    {

        public const string ANYADEOPERATIONID = "Anyade";

        [DataMember]
        public PMEvent newactivity;
        [DataMember]

        public TimeSpan duration;
        /// <summary>
        /// When penfun is null the penalization is zero.
        /// </summary>
        [DataMember]

        //funcito basada en patrones
        public TracePatternBasedPenalizactionFunction penfun;

        /// <summary>
        /// Passes no trace, and no event is created.
        /// </summary>
        public TraceErrorCorrectingAnyade() : base(ANYADEOPERATIONID, null) { }

        public TraceErrorCorrectingAnyade(PMTrace _pms,  string _newactivity, int _pos, TimeSpan _duration) : base(ANYADEOPERATIONID, _pms)
        {
            // createActivity reads sampleBefore, which is only available once the base constructor
            // has received _pms.
            createActivity(_newactivity, _pos,_duration);
            this.pos = _pos;
            this.duration = _duration;
          
        }

        private void createActivity(string _newactivity, int _pos, TimeSpan duration)
        {
            // Placeholder times, which Correct replaces.
            DateTime startdate = DateTime.MaxValue;
            DateTime enddate = DateTime.MaxValue;
            newactivity=new PMEvent() { SampleId = sampleBefore.SampleId, ActivityName = _newactivity, Start = startdate, End = enddate };
        }

        /// <summary>
        /// Scores the original trace against the new event, passed as a one-element array.
        /// </summary>
        protected override double ComputePenalization()
        {
            if (penfun != null)
                return penfun.CalculatePenalization(sampleBefore, new PMEvent[] { newactivity });
            else return 0;
        }

        public override void  Correct()
        {
            //copiar sample before
            sampleAfter=(PMTrace)sampleBefore.Clone(true);

            //hacer el insertado
            DateTime startdate = DateTime.MaxValue;
            DateTime enddate = DateTime.MaxValue;
            //actualizar las fechas
            if (pos == 0)//es mejor insetarla la primera, porque el final se calcula con respecto a esta actividad, y las anteriores tendrían que ajsutarse.
            {
                // Before the first event, whose start is t: the new event ends at t-d and starts
                // at t-2d, where d is the duration.
                enddate = sampleAfter.Events[0].Start.Subtract(duration);
                startdate = enddate.Subtract(duration);
                newactivity.Start = startdate; newactivity.End = enddate;
            }
            else if (pos == sampleAfter.Events.Count)
            {
                // After the last event, whose end is t: the new event runs from t+d to t+2d.
                startdate = sampleAfter.Events.Last().End.Value.Add(duration);
                enddate = startdate.Add(duration);
                newactivity.Start = startdate; newactivity.End = enddate;
            }
            else
            {
                 // After a previous end t with d of 1s, the new event runs from t+1s to t+2s and
                 // the following event's start moves to t+3s. Any overlap this causes further on
                 // is resolved by the loop below.
                 startdate = sampleAfter.Events[pos - 1].End.Value.Add(new TimeSpan(0, 0, 1));
                enddate = startdate.Add(duration);
                newactivity.Start = startdate; newactivity.End = enddate;
                sampleAfter.Events[pos].Start = enddate.Add(new TimeSpan(0, 0, 1));


            }
            new PMEventCorrectedActivity(this.newactivity).AddCorrectedMark(ANYADEOPERATIONID);
            sampleAfter.InsertByStartTime(newactivity);

            // Each call repairs at most one conflict, so the loop repeats until a pass finds none.
            while (!SolvedParallelConflits(sampleAfter)) { }
        }

        /// <summary>
        /// Checks the last event's duration first, then each adjacent pair in order. A start not
        /// before its end extends the end to one second after the start; an overlap moves the next
        /// start to one second after the current end. The method returns false right after any
        /// repair and true when nothing needed changing or the trace is empty.
        /// </summary>
        public bool SolvedParallelConflits(PMTrace pms)
        {
            if (pms.Events.Count == 0) return true;
            var pmev = pms.Events.Last();

            if (pmev.Start >= pmev.End)
            {
                pmev.End = pmev.Start.Add(new TimeSpan(0, 0, 1));
                return false;
            }
            //solucioanr iterativamente los conflictos de paralelismo
            for (int i = 0; i < pms.Events.Count - 1; i++)
            {
                PMEvent current = pms.Events[i];
                PMEvent next = pms.Events[i + 1];
                //la actividad acaba despues de que empieza?
                if (current.Start >= current.End)
                {
                    current.End = (current.Start.Add(new TimeSpan(0, 0, 1)));
                    return false;
                }
                // la actividad actual acaba después de que empieze la siguiente
                else if (current.End >= next.Start) // si se solapan retrasamos el inicio de la siguiente
                {
                    next.Start = current.End.Value.Add(new TimeSpan(0, 0, 1));
                    return false;
                }

            }//if algo corregido vuelvo a mirar

            return true;
            //hasta que no haya nada ajustado
        }

        public override string ToString()
        {
            if (pos >= 0)
            {
                var lista = sampleBefore.Events.Select((a) => a.ActivityName).ToList();
                // Shows the original names with the inserted activity bracketed at its position,
                // for example A [X] B.
                lista.Insert(pos, "[" + newactivity.ActivityName + "]");
                return OperationId + "(" + penalizacion.ToString() + ")" + " => " + string.Join(' ', lista);
            }
            return base.ToString();
        }

        public override PMLogCorrectingAction Clone()
        {
            // The copy shares sampleAfter and penfun with this action, while its event is rebuilt
            // with placeholder times.
            return new TraceErrorCorrectingAnyade(sampleBefore, newactivity.ActivityName, pos, duration) { sampleAfter=this.sampleAfter, penfun= this.penfun
            };
        }
        
    }
}
