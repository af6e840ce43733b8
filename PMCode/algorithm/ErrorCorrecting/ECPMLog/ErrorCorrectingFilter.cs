/*
 * Filters process-mining traces against one sequential template. It either passes only the traces
 * the template already accepts, or replaces each trace with a repaired copy. Acceptance is
 * measured by walking the trace through the template's nodes and counting how far it gets. Repair
 * is a search over hypotheses: each dequeued hypothesis is checked, and if it is still incomplete
 * the correction iterator proposes actions that spawn new hypotheses, kept only above a
 * penalization bound. CorrectTrace wraps that search, retrying with a bound doubled each round and
 * caching outcomes per SampleId in an optional map.
 */
using System.Linq;
using System.Diagnostics;
using System;
using System.Collections.Generic;
using PMCode.algorithm.ErrorCorrecting.ECPMLog.Operations;
using PMCode.filter.core;
using PMCode.log;
using PMCode.models.tpa;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog
{
    public class ErrorCorrectingFilter : PMLogParallelFilter
    {
        /// <summary>
        /// Holds exactly the one template given to the constructor; CaminoAceptado still iterates
        /// over it as an array.
        /// </summary>
        TPATemplate[] Model;
        public IPMLogCorrectingIterator opIt;


        /// <summary>
        /// Cache of correction results keyed by SampleId; null disables caching. Unaccepted results
        /// are stored too, and such entries are recomputed on the next request.
        /// </summary>
        public IDictionary<string, PMLogErrorCorrectingSequence> CorrectionMap = null;


        /// <summary>
        /// Time budget for a single Correct search (five minutes). A search that reaches it also
        /// stops CorrectTrace from retrying with a wider bound.
        /// </summary>
        public TimeSpan HypoTimeout = new TimeSpan(0,5,0);
        public int Ngrams = 3;
        /// <summary>
        /// Initial lower bound on hypothesis penalization; CorrectTrace doubles it each retry,
        /// giving -150, -300, -600 and so on.
        /// </summary>
        public double StagePenalization = -150;
        /// <summary>
        /// Offsets added to the accepted prefix length to form the window passed to the iterator;
        /// when Low is not less than High, the iterator is called with no window and an accepted
        /// path of 0.
        /// </summary>
        public int CorrectionWindowLow = 0;
        public int CorrectionWindowHigh = 2;

        /// <summary>
        /// When true, Correct remembers the activity-name sequence of each examined hypothesis and
        /// skips repeats.
        /// </summary>
        public bool registrohypotesis = false;
        public bool persistentECS = true;
        /// <summary>
        /// When true, cached results are ignored, though new results are still written to the map.
        /// </summary>
        public bool ReCorrect = false;
        /// <summary>
        /// Bounds the magnitude of the penalization: it ends the retry loop in CorrectTrace and
        /// filters results in ProcessTrace. The default never filters.
        /// </summary>
        public double PenalizatioThreshold = double.MaxValue;
        /// <summary>
        /// When true, ProcessTrace only tests acceptance and never corrects.
        /// </summary>
        public bool OnlyAccepted = true;
        public ErrorCorrectingFilter(TPATemplate _valid, IPMLogCorrectingIterator _correction)
        {
            Model = new TPATemplate[] { _valid};
            opIt = _correction;
        }
        public override IEnumerable<PMTrace> ProcessTrace(PMTrace _trace)
        {
            // In this mode a rejected trace yields nothing.
            if (OnlyAccepted)
            { 
                if (IsAligned(_trace)) yield return _trace;
            }
            else
            {
                PMLogErrorCorrectingSequence corrseq = CorrectTrace(_trace);
                // A null result (no accepted correction), or one whose penalization magnitude
                // exceeds the threshold, drops the trace; otherwise the corrected sample replaces
                // it.
                if (corrseq!=null && Math.Abs(corrseq.penalization)<=PenalizatioThreshold) yield return corrseq.sample;
            }
            
        }

        /// <summary>
        /// Only msg is used; level and type are ignored.
        /// </summary>
        private void logWrite(string msg, int level = 0, TraceEventType type = TraceEventType.Information)
        {
            Console.WriteLine(msg);
        }
        /// <summary>
        /// Returns an accepted correction sequence, or null when none was accepted. A cached entry
        /// is reused only when it is found, it is accepted, and ReCorrect is false.
        /// </summary>
        public PMLogErrorCorrectingSequence CorrectTrace(PMTrace t)
        {
            Stopwatch sw = Stopwatch.StartNew();
            PMLogErrorCorrectingSequence cached = null;
            bool found = false;
            if (!ReCorrect && CorrectionMap != null)
            {
                lock (CorrectionMap) { found = CorrectionMap.TryGetValue(t.SampleId, out cached); }
            }
            if (ReCorrect || CorrectionMap == null || !found || cached.Accepted == false)
            {
                double maxpenalization = StagePenalization;
                PMLogErrorCorrectingSequence corrected = null;
                // Each round reruns Correct with the current bound. The loop ends on acceptance,
                // when a round's InferenceTime reaches HypoTimeout, or right after the round whose
                // bound magnitude reaches PenalizatioThreshold. With a threshold of 500, rounds
                // run at -150, -300 and -600, and the loop breaks after the third because 600 >=
                // 500.
                while (corrected == null || !corrected.Accepted)
                {
                    if (corrected == null || corrected.InferenceTime < HypoTimeout)
                    {
                        logWrite("PMS: " + t.SampleId + " maxpen: " + maxpenalization.ToString() + " - " + t.ToString(), 100);
                        corrected = Correct(t, maxpenalization, registrohypotesis);
                        if (Math.Abs(maxpenalization) >= PenalizatioThreshold) break;
                        maxpenalization = maxpenalization * 2;
                    }
                    else break;
                }


                if (CorrectionMap != null)
                {
                    // Reads and writes of the map are done under a lock on the map itself. The
                    // last result is stored even if unaccepted (Correct never returns null), so a
                    // later call sees it and retries.
                    lock (CorrectionMap) { CorrectionMap[t.SampleId] = corrected; }
                }

                // Unaccepted outcomes, whether stopped by time or by the threshold, are logged as
                // "Timeout" and fall through to the null return.
                if (corrected != null && corrected.Accepted)
                {
                    if (corrected.Actions.Count > 0)
                    {
                        logWrite("Corrections => " + ShowCorrectionActions(corrected.Actions));
                        logWrite(sw.Elapsed.TotalMilliseconds.ToString() + " Corregida => " + corrected.ToString() + ":" + corrected.penalization.ToString(), level: 2, type: TraceEventType.Stop);
                    }
                    else logWrite("Correcta => " + t.ToString(), level: 2, type: TraceEventType.Stop);
                    if (corrected.Accepted) return corrected;
                }
                else logWrite("Timeout", 0, type: TraceEventType.Error);
            }
            else
            {
                var corrected = cached;
                return corrected;
            }
            return null;
        }

        /// <summary>
        /// Joins activity names with spaces inside brackets. This is the key for repeat detection,
        /// so two samples with the same names in the same order count as the same hypothesis
        /// whatever their timestamps.
        /// </summary>
        private string serializeHypothesis(PMTrace pms)
        {
            var listaODS = pms.Events.Select(a => a.ActivityName).ToList();
            string s = "[" + string.Join(' ', listaODS) + "]";
            return s;
        }

        /// <summary>
        /// Runs one search at a fixed bound and always returns a non-null sequence: the accepted
        /// hypothesis, or the initial unaccepted one when the queue empties or HypoTimeout elapses.
        /// The registrohypotesis parameter shadows the field of the same name.
        /// </summary>
        private PMLogErrorCorrectingSequence Correct(PMTrace pms, double maxpenalization, bool registrohypotesis)
        {
            var sw = Stopwatch.StartNew();
            
            int alignedmaxNumber = 0;
            PMTrace original = (PMTrace)pms.Clone(true);


            PMLogErrorCorrectingSequence corrected = new PMLogErrorCorrectingSequence(original);

            int numevaligned=CaminoAceptado(pms);
            // A trace the template already accepts, including an empty one, returns at once with
            // no actions.
            if (numevaligned == pms.Events.Count()) { corrected.Accepted = true; corrected.InferenceTime = sw.Elapsed; return corrected; }


            HashSet<string> RegistroHypotesis = new HashSet<string>();
            IDictionary<string,PMLogErrorCorrectingSequence> HypothesisMap = null;
            if (!persistentECS)
            { 
                HypothesisMap = new Dictionary<string, PMLogErrorCorrectingSequence>();
            }
            else HypothesisMap = new Dictionary<string, PMLogErrorCorrectingSequence>();
            // The order in which hypotheses are dequeued is decided by PMLogHypothesisCollection.
            PMLogHypothesisCollection Hypoqueue = new PMLogHypothesisCollection(HypothesisMap);
            lock (Hypoqueue) { Hypoqueue.Enqueue(corrected); }
            while(Hypoqueue.Count > 0 && sw.Elapsed<HypoTimeout)
            { 
                PMLogErrorCorrectingSequence hypotesis = null;
                lock (Hypoqueue) { hypotesis = Hypoqueue.Dequeue(); }
                // Skips a sequence that was already examined. New hypotheses are also checked
                // before being enqueued, but a twin can still be queued while the first copy waits
                // unexamined.
                if (registrohypotesis && RegistroHypotesis.Contains(serializeHypothesis(hypotesis.sample))) continue;
                if (hypotesis.Actions.Count > 0) logWrite(hypotesis.penalization.ToString() + "|" + hypotesis.Actions.Last().ToString(), 10, TraceEventType.Information);
                lock (RegistroHypotesis) { if (registrohypotesis) RegistroHypotesis.Add(serializeHypothesis(hypotesis.sample)); }

                int nuevacertificacion = CaminoAceptado(hypotesis.sample);
                
                // The first hypothesis whose whole trace is accepted ends the search.
                if (nuevacertificacion == hypotesis.sample.Events.Count())
                {
                    sw.Stop();
                    hypotesis.Accepted = true;
                    hypotesis.InferenceTime = sw.Elapsed;
                    HypothesisMap.Clear();
                    return hypotesis;
                }
                int posalignedtall = nuevacertificacion + CorrectionWindowLow;
                if (posalignedtall > alignedmaxNumber) alignedmaxNumber = posalignedtall;
                var Hipotesinuevas = new List<PMLogCorrectingAction>();
                
                // Without a valid window the iterator gets AcceptedPath 0, so it proposes start
                // insertions and scans every position. Otherwise it receives the accepted prefix
                // length and the window.
                if (!(CorrectionWindowLow < CorrectionWindowHigh))
                {
                    Hipotesinuevas.AddRange(opIt.getPosibleCorrectionsFromSample(hypotesis.sample, 0));
                }
                else
                {
                    Hipotesinuevas.AddRange(opIt.getPosibleCorrectionsFromSample(hypotesis.sample, nuevacertificacion, CorrectionWindowLow, CorrectionWindowHigh));
                }
                foreach (var corr in Hipotesinuevas)
                {
                    PMLogErrorCorrectingSequence newhypotesis = hypotesis.CreateNewHypothesis(corr);

                    // Applies the action so that the sample and penalization reflect the new
                    // hypothesis before it is filtered.
                    newhypotesis.Correct();
                    if (registrohypotesis && RegistroHypotesis.Contains(serializeHypothesis(newhypotesis.sample))) continue;

                    // Keeps only hypotheses strictly above the bound: with -150, a hypothesis at
                    // -150 is dropped and one at -149 is queued.
                    if (newhypotesis.penalization > maxpenalization)
                    {
                        lock (Hypoqueue) { Hypoqueue.Enqueue(newhypotesis); }
                    }
                }
                
            } //while
            sw.Stop();
            corrected.InferenceTime = sw.Elapsed;
            HypothesisMap.Clear();
            return corrected;
        }

        /// <summary>
        /// An empty trace counts as aligned, because CaminoAceptado returns 0 for it, which equals
        /// its event count.
        /// </summary>
        public bool IsAligned(PMTrace pms)
        {
            int numevaligned = CaminoAceptado(pms);
            if (numevaligned == pms.Events.Count())
                return true;
            else return false;
        }

        //metodo que devuelve hasta que momento el pmtrace es compatible con el patrón.
        private int CaminoAceptado(PMTrace pms)
        {
            // Starting the maximum at 0 floors the -1 the walk returns for a trace it cannot
            // start. The first template that accepts the whole trace wins immediately.
            int maxAceptado = 0;
            foreach (TPATemplate p in Model)
            {
                int aceptado = CaminoTopologicamenteAceptadoAFD(pms, p);
                if (aceptado == pms.Events.Count())
                    return aceptado;
                else
                {
                    if (aceptado > maxAceptado)
                        maxAceptado = aceptado;
                }

            }
            return maxAceptado;
        }

        /// <summary>
        /// Walks the trace as a deterministic automaton: the first event must name a starting node,
        /// and each later event must name the end node of an exclusive transition leaving the
        /// current node.
        /// </summary>
        private int CaminoTopologicamenteAceptadoAFD(PMTrace pms, TPATemplate patron)
        {
            if (patron.hasParallelTransitions())
                throw new NotImplementedException("Este algoritmo no tiene implementada la aceptación de patrones con paralelismo");
            int activityindex = 0;
            TPATemplate.Node n = null;
            if (pms.Events.Count > 0)
                n = patron.getStartingNodes().Where((s) => s.Name == pms.Events[activityindex].ActivityName).FirstOrDefault();
            while (n != null)
            {
                activityindex++;
                if (pms.Events.Count > activityindex)
                {
                    var exclusivenexttransitions = patron.getExclusiveTransitionsfromSource(n.Id);

                    // Only the first end node of each exclusive transition is taken as a
                    // successor.
                    var lnsig = patron.getNodeList(exclusivenexttransitions.Select(nt => nt.EndNodes[0]).ToList());

                    n = lnsig.Where((nod) => nod.Name == pms.Events[activityindex].ActivityName).FirstOrDefault();

                }
                else
                {
                    // When the whole trace matched, the full count is returned only if the last
                    // node is final; otherwise Count-1 is returned, so a trace stopping short of a
                    // final node is never accepted.
                    if (n.IsFinalNode) return pms.Events.Count; else return pms.Events.Count - 1;
                }


            }
            // Reached after a mismatch, this gives the index of the last matched event. For
            // [A,B,X] where X does not follow B, it returns 1; a first event that is not a
            // starting node gives -1.
            return activityindex - 1;
        }

        private string ShowCorrectionActions(List<PMLogCorrectingAction> ac)
        {
            string s = "Corrections:\n\t" + string.Join("\n\t", ac);
            return s;
        }
    }
}
