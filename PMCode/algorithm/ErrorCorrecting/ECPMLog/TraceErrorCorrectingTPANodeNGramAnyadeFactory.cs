/*
 * Proposes insertion corrections for a trace from one or more templates. Construction gathers
 * start and final node names and a successor map across all templates, and builds n-grams from the
 * first template only. For each trace, getPosibleCorrectionsFromSample offers three kinds of
 * insertion. It adds start activities when no prefix is accepted and activities completing n-grams
 * compatible with events inside a window. It also appends each final activity. Each proposal uses
 * a one-second duration and the shared penalization function.
 */
using PMCode.log;
using PMCode.models.tpa;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog
{
    public class TraceErrorCorrectingTPANodeNGramAnyadeFactory:IPMLogCorrectingIterator
    {

        public TPATemplate[] patrones; //los patrones

        //funcito basada en patrones
        public  TracePatternBasedPenalizactionFunction penfun = new TracePatternBasedPenalizactionFunction();

        public TraceErrorCorrectingTPANodeNGramAnyadeFactory(TracePatternBasedPenalizactionFunction Pfun, IEnumerable<TPATemplate> _patrones)
        {
            penfun = Pfun;
            patrones = _patrones.ToArray();
            Init();
        }
        public TraceErrorCorrectingTPANodeNGramAnyadeFactory(TracePatternBasedPenalizactionFunction Pfun,  TPATemplate _patron)
        {
            this.penfun = Pfun;
            patrones = new TPATemplate[] { _patron };
            Init();
        }

        public void Init()
        {
            CalculaPosiblessiguientes();
            // The n-gram length uses the static sizes as they are now, 2+1+1 = 4 by default. Only
            // patrones[0] contributes, even when several templates were given.
            ngrams = new TraceTPANGram().CalculateNGrams(patrones[0], NGRAMPrefix + NGRAMSufix + 1);
        }

        //con paths a los fichero con los patrones
        public TraceErrorCorrectingTPANodeNGramAnyadeFactory(TracePatternBasedPenalizactionFunction Pfun, string pathpatrones)
        {
            penfun = Pfun;
            // Paths are separated by ';', and each file is read as one JSON template.
            string[] paths = pathpatrones.Split(';');
            List<TPATemplate> Listap = new List<TPATemplate>();
            foreach (string paf in paths)
            {
                Listap.Add(TPATemplate.FromJson<TPATemplate>(System.IO.File.ReadAllText(paf)));
            }
            patrones = Listap.ToArray();
            // Builds the successor sets and the n-grams, as the other constructors do.
            Init();
        }

        HashSet<string> posiblesinicios = new HashSet<string>();

        HashSet<string> posiblesfinales = new HashSet<string>();

        Dictionary<string, HashSet<string>> posiblessiguientes = new Dictionary<string, HashSet<string>>(); //map de node.name -> transiciones*
        private Dictionary<string, TimeSpan> Averagedurations = new Dictionary<string, TimeSpan>();

        Dictionary<string, TraceTPANGram.TraceNGramCollection<TPATemplate.Node>> ngrams = new Dictionary<string, TraceTPANGram.TraceNGramCollection<TPATemplate.Node>>(); //map nodename- posible pos>node ngram


        /// <summary>
        /// Rebuilds all three collections from scratch as unions over the templates; a node name
        /// that appears in several templates merges their successors.
        /// </summary>
        private void CalculaPosiblessiguientes()
        {
            posiblesinicios = new HashSet<string>();
            posiblesfinales = new HashSet<string>(); //limpiamos..
            posiblessiguientes = new Dictionary<string, HashSet<string>>();

            foreach (TPATemplate pat in patrones)
            {
                foreach (string s in pat.Nodes.Where((n) => n.IsStartingNode).Select((n) => n.Name).ToArray())
                    posiblesinicios.Add(s);

                foreach (string s in pat.Nodes.Where((n) => n.IsFinalNode).Select((n) => n.Name).ToArray())
                    posiblesfinales.Add(s);

                foreach (TPATemplate.NodeTransition nt in pat.NodeTransitions)
                {
                    foreach (TPATemplate.Node st in nt.getSourceNodes(pat))
                    {
                        if (!posiblessiguientes.ContainsKey(st.Name))
                        {
                            posiblessiguientes.Add(st.Name, new HashSet<string>());
                        }
                        foreach (string endn in nt.getEndNodes(pat).Select((nd) => nd.Name).ToArray())
                            posiblessiguientes[st.Name].Add(endn);
                    }
                }
            }
           
        }

        /// <summary>
        /// The key method that proporcionts the correction IPMLogCorrectingIterator interface
        /// </summary>
        /// <param name="pms"></param>
        /// <returns></returns>
        public List<PMLogCorrectingAction> getPosibleCorrectionsFromSample(PMTrace pms, int AcceptedPath, int correctionwindowLow=0, int correctionwindowHigh=0)
        {
            List<PMLogCorrectingAction> res = new List<PMLogCorrectingAction>();

            // With no accepted prefix, each possible start activity is proposed at position 0.
            if (AcceptedPath == 0) // agregamos la actividad de inicio
            {
                
                foreach (string i in posiblesinicios)
                {
                    AddCorrectingAction(pms, res, i, 0, new TimeSpan(0,0,1));//posible inicio por cada posibilidad
                }
            }

            // By default every position is scanned. A valid window narrows the scan to
            // [AcceptedPath+low, AcceptedPath+high), clamped to the trace: AcceptedPath 3, low 0,
            // high 2 and ten events give positions 3 and 4.
            int maxcompleteinspos = pms.Events.Count;
            int mincompleteinspos = 0;
            if (correctionwindowLow < correctionwindowHigh)
            {
                maxcompleteinspos = Math.Min(AcceptedPath + correctionwindowHigh, pms.Events.Count);
                mincompleteinspos = Math.Max(AcceptedPath + correctionwindowLow, 0);
            }
           

            for (int i = mincompleteinspos; i < maxcompleteinspos; i++)//por cada actividad comprobamos si alguna de las existentes es su anterior (Actividades Repetidas no.)
            {
                var ev = pms.Events[i];
                // Events whose activity has no n-grams contribute no proposals.
                if (ngrams.ContainsKey(ev.ActivityName))
                {
                    PMEvent nextev = null;
                    if (i < pms.Events.Count() - 1) nextev = pms.Events[i + 1];

                    // The last node name of each compatible n-gram is proposed right after event
                    // i. It is skipped when the following event already has that name, so the next
                    // activity is not duplicated.
                    foreach (var k in ngrams[ev.ActivityName].getCompatiblePrefix(pms, i, NGRAMPrefix, NGRAMSufix))
                    {
                        string ndname = k.nodes.Last().Name;

                        if (nextev == null || nextev.ActivityName != ndname)
                        {
                            AddCorrectingAction(pms, res, ndname, i + 1, new TimeSpan(0,0,1));
                        }
                    }
                }
            }
            //Insert end activities
            foreach (string i in posiblesfinales)
            {
                // Final activities are always appended after the last event, outside any window.
                AddCorrectingAction(pms, res, i, pms.Events.Count, new TimeSpan(0,0,1)); //posible final por cada posibilidad
            }

            return res;
        }

        private void AddCorrectingAction(PMTrace pms, List<PMLogCorrectingAction> res, string i, int pos, TimeSpan duration)
        {
            TraceErrorCorrectingAnyade pent = new TraceErrorCorrectingAnyade(pms, i, pos, duration);
            pent.penfun = penfun;
            // Proposals whose penalization is NaN are dropped; penfun is assigned before this
            // value is read.
            if (!double.IsNaN(pent.penalizacion)) res.Add(pent);
        }

        /// <summary>
        /// These are static and shared by every instance. Init reads them once at construction,
        /// while getCompatiblePrefix receives their current values on each call.
        /// </summary>
        public static int NGRAMPrefix = 2;
        public static int NGRAMSufix = 1;
    }
}
