/*
 * Builds and scores candidate edits to a process trace, for error correcting against TPA
 * templates. Factories scan a PMTrace, either whole or within a window around an accepted
 * position. They emit delete actions for single events and fusion actions for adjacent events with
 * the same activity name. An operation graph gathers the candidates of all its factories, and
 * fromXML registers an add factory over the templates plus the delete and fusion factories, each
 * with penalty functions read from XML. Each action computes its penalty once, on first read,
 * through a function chosen by regular expression on activity names, and builds sampleAfter only
 * when Correct is called. Sequences chain actions into hypotheses ranked by total penalty, while
 * TraceTPANGram builds node n-grams from a template by walking its in-transitions backwards.
 */
using PMCode.models.tpa;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml.Linq;
using System.Linq;
using System.Runtime.Serialization;
using PMCode.log;
using System.Xml.XPath;
using PMCode.algorithm.ErrorCorrecting.ECPMLog.Operations;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog
{

    /// <summary>
    /// Groups the n-gram helpers for TPA templates; node lists are kept earliest-first, because
    /// each longer n-gram is made by prepending a predecessor node.
    /// </summary>
    internal class TraceTPANGram
    {
        /// <summary>
        /// Joins node or activity names into the strings that n-grams are compared by; prefixes,
        /// suffixes and trace windows must all use it so that string equality lines up.
        /// </summary>
        public const string SEPARATOR = "||"; 
        /// <summary>
        /// Grows paths backwards from every node: each round prepends the first source node of each
        /// in-transition of the path's current first node. A path is stored once it reaches length
        /// ngram or its new first node is a starting node, keyed by the name of its second-to-last
        /// node and deduplicated by string form. For A-&gt;B-&gt;C with ngram 3, [C] becomes [B,C]
        /// and then [A,B,C], stored under key B. With ngram of 1 or less the loop never runs and
        /// the result is empty.
        /// </summary>
        public Dictionary<string, TraceNGramCollection<TPATemplate.Node>> CalculateNGrams(TPATemplate tpa, int ngram)
        {
            Dictionary<string, TraceNGramCollection<TPATemplate.Node>> returnvalue = new Dictionary<string,TraceNGramCollection<TPATemplate.Node>>();
            TraceNGramCollection<TPATemplate.Node> temporal = new TraceNGramCollection<TPATemplate.Node>();
            foreach (TPATemplate.Node n in tpa.Nodes)
            {
                temporal.list.Add(new TraceTPANodeNGram(n, null));
            }
            // value is the length of the paths held in temporal; each round adds one node, so the
            // last round builds paths of length ngram.
            int value = 1;
            while (value < ngram)
            {
                TraceNGramCollection<TPATemplate.Node> next = new TraceNGramCollection<TPATemplate.Node>();
                foreach (var a in temporal.list) {
                    // Only the first source node of each transition is followed.
                    foreach (TPATemplate.NodeTransition t in a.nodes.First().getInTransitions(tpa, true)) {
                        TPATemplate.Node temp = t.getSourceNodes(tpa)[0];
                        TraceTPANodeNGram b = new TraceTPANodeNGram(temp, a);
                        // Each extended path carries on to the next round whether or not it is
                        // stored below.
                        next.list.Add(b);

                        if (temp.IsStartingNode || b.nodes.Count == ngram)
                        {
                            // Count is at least 2 here, since b is a path plus one prepended node.
                            string key = b.nodes[b.nodes.Count - 2].Name;
                            if (!returnvalue.ContainsKey(key))
                                returnvalue[key] = new TraceNGramCollection<TPATemplate.Node>();
                            // IsEqual compares joined names, so paths through different nodes that
                            // share the same names count as duplicates.
                            if (!returnvalue[key].list.Any(n0 => n0.IsEqual(b)))
                            {
                                returnvalue[key].list.Add(b);
                            }
                        }

                    }
                }
                temporal = next;
                value++;
            }
            return returnvalue;
        }
        
        /// <summary>
        /// Holds the nodes of an n-gram with the newest node first, followed by all nodes of the
        /// n-gram it extends; subclasses define how the nodes render as strings, and equality and
        /// matching use that rendering.
        /// </summary>
        public abstract class NGram<T>
        {
            public abstract override string ToString();
            public abstract string getPrefix(int pos);
            public abstract string getSufix(int pos);
            public List<T> nodes = new List<T>();
            
            /// <summary>
            /// Copies prev's nodes into a new list rather than linking to prev, so later changes to
            /// prev's list do not reach this n-gram.
            /// </summary>
            public NGram(T nuevo, NGram<T> prev)
            {
                nodes.Add(nuevo);
                if(prev!=null)
                    nodes.AddRange(prev.nodes);
            }

            /// <summary>
            /// Equality by rendered string, not by node identity.
            /// </summary>
            public bool IsEqual(NGram<T> otro)
            {
                var a = this.ToString();
                var b = otro.ToString();
                return a.Equals(b);
            }
        }

        public class TraceTPANodeNGram : NGram<TPATemplate.Node>
        {
            public TraceTPANodeNGram(TPATemplate.Node nuevo, NGram<TPATemplate.Node> prev)
                : base(nuevo, prev)
            {
            }
            public override string ToString()
            {
                return String.Join(SEPARATOR, nodes.Select(n => n.Name));
            }
            /// <summary>
            /// Names of the first pos nodes; the node at pos itself is left out. For A,B,C,D and
            /// pos 2 this gives A||B.
            /// </summary>
            public override string getPrefix(int pos)
            {
                return string.Join(SEPARATOR, nodes.Select(n => n.Name).Take(pos));
            }
            /// <summary>
            /// Names after position pos; Take(Count - pos) asks for one more than remain, so it
            /// takes the rest. For A,B,C,D and pos 2 this gives D, so prefix and suffix together
            /// leave out only the node at pos.
            /// </summary>
            public override string getSufix(int pos)
            {
                return string.Join(SEPARATOR, nodes.Select(n => n.Name).Skip(pos + 1).Take(nodes.Count - pos));
            }
        }

        /// <summary>
        /// A list of n-grams sharing one key, as built by CalculateNGrams.
        /// </summary>
        public class TraceNGramCollection<T>
        {
            public List<NGram<T>> list = new List<NGram<T>>();

            /// <summary>
            /// Returns the n-grams whose leading names equal the activities just before index and
            /// whose trailing names differ from the activities just after it. Each n-gram is split
            /// around the node at Count - sufix - 1; when no events follow index, the prefix match
            /// alone is enough. Example with prefix 1, sufix 1 and n-gram A,B,C: the split node is
            /// B, prefix A, suffix C; for trace X,Y,A,Q,Z and index 3 the window before is A and
            /// the event after is Z, which differs from C, so the n-gram is returned.
            /// </summary>
            public List<NGram<T>> getCompatiblePrefix(PMTrace pms, int index, int prefix, int sufix)
            {
                List<NGram<T>> temp = new List<NGram<T>>();
                // The window before index is clipped at the trace start, so near the beginning it
                // holds fewer than prefix events and only n-grams with an equally short prefix
                // string can match.
                int i0 = Math.Max(0, index - prefix);
                string toCompare = string.Join(SEPARATOR, pms.Events.Select(p => p.ActivityName).Skip(i0).Take(index - i0));
                foreach (NGram<T> a in this.list)
                {
                    // index0 is the split position, floored at 0 for n-grams too short to hold
                    // sufix nodes after it.
                    var index0 = Math.Max(0, a.nodes.Count - sufix - 1);
                    var a0 = a.getPrefix(index0);
                    if (toCompare.Equals(a0))
                    {
                        int actIndex = index + 1;
                        if (pms.Events.Count() > actIndex)
                        {
                            // Compares at most sufix following events, fewer when the trace ends
                            // sooner.
                            string sufixtocompare = string.Join(SEPARATOR, pms.Events.Select(p => p.ActivityName).Skip(index+1).Take(Math.Min(sufix,pms.Events.Count - actIndex)));
                            var a1 = a.getSufix(index0);
                            if (!sufixtocompare.Equals(a1))
                            {
                                temp.Add(a);
                            }
                        }
                        else temp.Add(a);
                    }
                }
                return temp;
            }
        }
    }

    /// <summary>
    /// Proposes deleting one event at a time, scoring each deletion with penfun.
    /// </summary>
    public class TraceErrorCorrectingBorradoFactory : IPMLogCorrectingIterator
    {
        public TracePatternBasedPenalizactionFunction penfun = new TracePatternBasedPenalizactionFunction();
        public TraceErrorCorrectingBorradoFactory(TracePatternBasedPenalizactionFunction Pfun)
        {
            penfun = Pfun;
        }

        /// <summary>
        /// Scans the whole trace, or, when correctionwindowLow is below correctionwindowHigh, only
        /// positions from AcceptedPath + low up to but not including AcceptedPath + high, clipped
        /// to the trace. Example: AcceptedPath 5, low -2, high 3 and ten events give positions 3 to
        /// 7. Events already marked Anyade are skipped, and candidates whose penalty is NaN are
        /// dropped.
        /// </summary>
        public List<PMLogCorrectingAction> getPosibleCorrectionsFromSample(PMTrace pms, int AcceptedPath, int correctionwindowLow = 0, int correctionwindowHigh = 0)
        {
            List<PMLogCorrectingAction> toReturn = new List<PMLogCorrectingAction>();

            int end = pms.Events.Count;
            int start = 0;
            if (correctionwindowLow < correctionwindowHigh)
            {
                end = Math.Min(AcceptedPath + correctionwindowHigh, pms.Events.Count);
                start = Math.Max(AcceptedPath + correctionwindowLow, 0);
            }
            for (int x = start; x < end; x++)
            {
                PMEventCorrectedActivity x0 = new PMEventCorrectedActivity(pms.Events[x]);
                if (!(x0.CorrectedMarks.Contains("Anyade")))
                {
                    TraceBorradoCorrectingAction tmp = new TraceBorradoCorrectingAction(pms, x);
                    // penfun must be set before penalizacion is read below, because the first read
                    // computes and caches the value; with no function it would cache 0.
                    tmp.penfun = penfun;
                    if (!Double.IsNaN(tmp.penalizacion))
                    {
                        toReturn.Add(tmp);
                    }
                }
            }
            return toReturn;
        }
    }
    /// <summary>
    /// Deletion of the event at pos from sampleBefore, scored on that event alone.
    /// </summary>
    [System.Serializable]
    public class TraceBorradoCorrectingAction : PMLogCorrectingAction
    {
        public const string BORRADOOPERATIONID = "Borrado";
        [DataMember]
        public TracePenalizationFunction penfun;

        /// <summary>
        /// The event that would be deleted, read from sampleBefore at pos; it needs sampleBefore
        /// set and pos in range.
        /// </summary>
        [DataMember]
        public PMEvent pma
        {
            get
            {
                return sampleBefore.Events[pos];
            }
        }

        /// <summary>
        /// Leaves sampleBefore null and pos at -1 until they are assigned.
        /// </summary>
        public TraceBorradoCorrectingAction()
            : base(BORRADOOPERATIONID, null)
        {
        }
        public TraceBorradoCorrectingAction(PMTrace _pms, int _pos)
            : base(BORRADOOPERATIONID, _pms)
        {
            sampleBefore = _pms;
            pos = _pos;
        }

        protected override double ComputePenalization()
        {
            if(penfun!=null)
                return penfun.CalculatePenalization(sampleBefore,pma);
            return 0d;
        }

        /// <summary>
        /// Removes the event from the clone rather than from sampleBefore, which ToString and pma
        /// keep reading.
        /// </summary>
        public override void Correct()
        {
            sampleAfter = (PMTrace)sampleBefore.Clone(true);
            sampleAfter.Events.RemoveAt(pos);
        }
        /// <summary>
        /// Brackets the deleted event, as in Borrado(1.5) =&gt; A [B] C. Reading penalizacion here
        /// computes and caches the penalty if it was not read yet, and since Equals compares these
        /// strings, the penalty takes part in equality.
        /// </summary>
        public override string ToString()
        {
            if (pos >= 0)
            {
                var b = sampleBefore.Events.Select(a => a.ActivityName).ToList();
                b[pos] = "[" + b[pos] + "]";
                return OperationId + "(" + penalizacion + ") => " + string.Join(" ", b);
            }
            else return base.ToString();
        }

        /// <summary>
        /// Shares sampleBefore, sampleAfter and penfun with the copy; the cached penalty is not
        /// carried over, so the copy computes it again on first read.
        /// </summary>
        public override PMLogCorrectingAction Clone()
        {
            TraceBorradoCorrectingAction returnvalue = new TraceBorradoCorrectingAction(sampleBefore, pos);
            returnvalue.sampleAfter = sampleAfter;
            returnvalue.penfun = penfun;
            return returnvalue;
        }
    }

    /// <summary>
    /// Proposes merging adjacent events that carry the same activity name.
    /// </summary>
    public class TraceErrorCorrectingFusionFactory : IPMLogCorrectingIterator
    {
        public TracePatternBasedPenalizactionFunction penfun = new TracePatternBasedPenalizactionFunction();
        public TraceErrorCorrectingFusionFactory(TracePatternBasedPenalizactionFunction Pfun)
        {
            penfun = Pfun;
        }
        /// <summary>
        /// end stops one short of the last event so that x + 1 stays in range; the window rule
        /// matches the deletion factory, with the upper bound clipped to Count - 1. For A, A, B
        /// only position 0 is proposed.
        /// </summary>
        public List<PMLogCorrectingAction> getPosibleCorrectionsFromSample(PMTrace pms, int AcceptedPath, int correctionwindowLow = 0, int correctionwindowHigh = 0)
        {
            List<PMLogCorrectingAction> toReturn = new List<PMLogCorrectingAction>();

            int end = pms.Events.Count-1;
            int start = 0;
            if (correctionwindowLow < correctionwindowHigh)
            {
                end = Math.Min(AcceptedPath + correctionwindowHigh, pms.Events.Count-1);
                start = Math.Max(AcceptedPath + correctionwindowLow, 0);
            }
            for (int x = start; x < end; x++)
            {
                if (pms.Events[x].ActivityName == pms.Events[x + 1].ActivityName)
                {
                    TraceErrorCorrectingFusion tmp = new TraceErrorCorrectingFusion(pms, x);
                    tmp.penfun = penfun;
                    if (!Double.IsNaN(tmp.penalizacion))
                    {
                        toReturn.Add(tmp);
                    }
                }
            }
            return toReturn;
        }
    }

    /// <summary>
    /// Merges the event at pos with the one after it; the penalty is computed on the first event of
    /// the pair as it was before merging.
    /// </summary>
    [System.Serializable]
    public class TraceErrorCorrectingFusion : PMLogCorrectingAction
    {
        public const string FUSIONOPERATIONID = "Fusion";
        [DataMember]
        public TracePatternBasedPenalizactionFunction penfun;

        public TraceErrorCorrectingFusion()
            : base(FUSIONOPERATIONID, null)
        {
        }
        public TraceErrorCorrectingFusion(PMTrace _pms, int _pos)
            : base(FUSIONOPERATIONID, _pms)
        {
            pos = _pos;
        }
        public override PMLogCorrectingAction Clone()
        {
            TraceErrorCorrectingFusion returnvalue = new TraceErrorCorrectingFusion(sampleBefore, pos);
            returnvalue.sampleAfter = sampleAfter;
            returnvalue.penfun = penfun;
            return returnvalue;
        }

        protected override double ComputePenalization()
        {
            if (penfun != null)
                return penfun.CalculatePenalization(sampleBefore, sampleBefore.Events[pos]);
            return 0d;
        }

        public override void Correct()
        {
            sampleAfter = (PMTrace)sampleBefore.Clone(true);
            // The first event takes the end time of the second before the second is removed, so
            // the merged event spans both; after RemoveAt, Events[pos + 1] would already be a
            // different event.
            sampleAfter.Events[pos].End = sampleAfter.Events[pos + 1].End;
            sampleAfter.Events.RemoveAt(pos + 1);
        }
        public override string ToString()
        {
            if (pos >= 0)
            {
                var b = sampleBefore.Events.Select(a => a.ActivityName).ToList();
                // Opens the bracket on the first event and closes it on the second, as in
                // Fusion(2) => [A A] B.
                b[pos] = "[" + b[pos];
                b[pos + 1] = b[pos+1] + "]";
                return OperationId + "(" + penalizacion + ") => " + string.Join(" ", b);
            }
            else return base.ToString();
        }
    }

    /// <summary>
    /// Collects the candidates of each registered factory, in registration order.
    /// </summary>
    public class TraceErrorCorrectingOperationGraph : IPMLogCorrectingIterator
    {
        public List<IPMLogCorrectingIterator> iterators = new List<IPMLogCorrectingIterator>();
        /// <summary>
        /// The default window of -1, -1 does not satisfy low &lt; high, so each factory scans the
        /// whole trace unless a real window is passed.
        /// </summary>
        public List<PMLogCorrectingAction> getPosibleCorrectionsFromSample(PMTrace pms, int AcceptedPath, int correctionwindowLow=-1, int correctionwindowHigh=-1)
        {
            List<PMLogCorrectingAction> toReturn = new List<PMLogCorrectingAction>();
            foreach (IPMLogCorrectingIterator i in iterators)
            {
                toReturn.AddRange(i.getPosibleCorrectionsFromSample(pms, AcceptedPath, correctionwindowLow, correctionwindowHigh));
            }
            return toReturn;
        }

        /// <summary>
        /// Reads the pattern elements under operations/op that have both match and constant; each
        /// becomes a time penalty keyed by the match regex, with timevar, when present, as the
        /// minute threshold. The XPath starts with //, so it searches the whole document. Numbers
        /// are parsed with the invariant culture, so a decimal point is expected whatever the
        /// machine locale. A document with no elements makes First throw.
        /// </summary>
        static TracePatternBasedPenalizactionFunction createPBPF(string op, XDocument doc)
        {
            var pbpf = new TracePatternBasedPenalizactionFunction();
            var fus = doc.Descendants();
            foreach (var x in fus.First().XPathSelectElements("//operations/" + op + "/pattern[@match and @constant]"))
            {
                var a = (string)x.Attribute("match");
                var sconstant = (string)x.Attribute("constant");
                var svar = (string)x.Attribute("timevar");
                if (svar == null)
                {
                    pbpf.AddPattern(a, new TracePMATimePenalizationFunction()
                    {
                        ConstantPenalization = double.Parse(sconstant, System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
                else
                {
                    pbpf.AddPattern(a, new TracePMATimePenalizationFunction()
                    {
                        ConstantPenalization = double.Parse(sconstant, System.Globalization.CultureInfo.InvariantCulture),
                        threshold = double.Parse(svar, System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
            }
            return pbpf;
        }

        /// <summary>
        /// Registers the add, delete and fusion factories in that order, reading their patterns
        /// from the add, del and fus sections; this order sets the order of the combined candidate
        /// list.
        /// </summary>
        public static TraceErrorCorrectingOperationGraph fromXML(XDocument doc, IEnumerable<TPATemplate> tpas)
        {
            TraceErrorCorrectingOperationGraph ecog = new TraceErrorCorrectingOperationGraph();
            ecog.iterators.Add(new TraceErrorCorrectingTPANodeNGramAnyadeFactory(createPBPF("add", doc), tpas));
            ecog.iterators.Add(new TraceErrorCorrectingBorradoFactory(createPBPF("del", doc)));
            ecog.iterators.Add(new TraceErrorCorrectingFusionFactory(createPBPF("fus", doc)));


            return ecog;
        }
    }

    /// <summary>
    /// Scores a candidate from the trace and the events it affects.
    /// </summary>
    [System.Serializable]
    public abstract class TracePenalizationFunction
    {
        public abstract double CalculatePenalization(PMTrace pms,params PMEvent[] pma);
    }

    [System.Serializable]
    public class TracePMATimePenalizationFunction : TracePenalizationFunction
    {
        [DataMember]
        public int Pow = 2;
        [DataMember]
        public double ConstantPenalization = Double.NaN;
        [DataMember]
        public double threshold = Double.NaN;

        public TracePMATimePenalizationFunction(double cxt = Double.NaN, double tiempo = Double.NaN)
        {
            ConstantPenalization = cxt;
            threshold = tiempo;
        }

        /// <summary>
        /// Starts from the constant and, for each event longer than threshold minutes, subtracts
        /// the excess raised to Pow. Example: constant 10, threshold 5, Pow 2 and an 8-minute event
        /// give 10 - 9 = 1. Without a threshold the constant is returned unchanged; a NaN constant
        /// yields NaN, which the factories take as a candidate to drop.
        /// </summary>
        public override double CalculatePenalization(PMTrace pms, params PMEvent[] pma)
        {
            double rvalue = ConstantPenalization;
            if (!double.IsNaN(threshold))
            {
                foreach (PMEvent a in pma)
                {
                    TimeSpan toEval = a.getDuration();
                    double total = toEval.TotalMinutes;
                    if(total > threshold)
                        rvalue -= Math.Pow(total - threshold, Pow);
                }
            }
            return rvalue;
        }

    }
    /// <summary>
    /// Chooses a penalty function by matching regular expressions against activity names.
    /// </summary>
    [System.Serializable]
    public class TracePatternBasedPenalizactionFunction : TracePenalizationFunction
    {
        [DataMember]
        private Dictionary<Regex,TracePenalizationFunction> penalizations = new Dictionary<Regex, TracePenalizationFunction>();

        public void AddPattern(string pattern,TracePenalizationFunction func)
        {
            penalizations.Add(new Regex(pattern),func);
        }
        /// <summary>
        /// Same parsing as createPBPF, over elements the caller has already selected; an element
        /// without a constant makes double.Parse throw.
        /// </summary>
        public static TracePatternBasedPenalizactionFunction FromXML(IEnumerable<XElement> xmlpat)
        {
            TracePatternBasedPenalizactionFunction returnvalue=new TracePatternBasedPenalizactionFunction();
            
            foreach (var x in xmlpat)
            {
                var a = (string)x.Attribute("match");
                var sconstant = (string)x.Attribute("constant");
                var svar = (string)x.Attribute("timevar");
                if (svar == null)
                {
                    returnvalue.AddPattern(a, new TracePMATimePenalizationFunction()
                    {
                        ConstantPenalization = double.Parse(sconstant,System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
                else
                {
                    returnvalue.AddPattern(a, new TracePMATimePenalizationFunction()
                    {                        
                        ConstantPenalization = double.Parse(sconstant, System.Globalization.CultureInfo.InvariantCulture),
                        threshold = double.Parse(svar, System.Globalization.CultureInfo.InvariantCulture)
                    });
                }
            }
            return returnvalue;
        }

        /// <summary>
        /// Returns the result of the first pattern, in the dictionary's enumeration order, that
        /// matches the activity name of any event, passing all events to that function; with no
        /// match the penalty is 0, which keeps the candidate. IsMatch finds the pattern anywhere in
        /// the name unless the pattern is anchored.
        /// </summary>
        public override double CalculatePenalization(PMTrace pms, params PMEvent[] pma)
        {
            double rvalue = 0;
            foreach (var r in penalizations.Keys)
            {
                foreach (PMEvent a in pma)
                {
                    if (r.IsMatch(a.ActivityName))
                    {
                        return penalizations[r].CalculatePenalization(pms, pma);
                    }

                }
            }
            return rvalue;
        }
    }

    /// <summary>
    /// A hypothesis: the original trace plus the actions applied to it so far, ranked by summed
    /// penalty.
    /// </summary>
    [System.Serializable]
    public class PMLogErrorCorrectingSequence : IComparable
    {
        public List<PMLogCorrectingAction> Actions = new List<PMLogCorrectingAction>();
        public TimeSpan InferenceTime = TimeSpan.Zero;
        public bool Accepted = false;

        /// <summary>
        /// Reads the last action's sampleAfter, which stays null until that action's Correct has
        /// run.
        /// </summary>
        public PMTrace sample
        {
            get
            {
                if (Actions.Count == 0)
                    return PMSOriginal;
                else
                    return Actions.Last().sampleAfter;
            }
        }
        public PMTrace PMSOriginal = null;

        /// <summary>
        /// Applies only the newest action, the one CreateNewHypothesis appends; earlier actions are
        /// not run again.
        /// </summary>
        public void Correct()
        {
            if (Actions.Count > 0)
            {
                Actions.Last().Correct();
            }
        }


        /// <summary>
        /// Clones each action but keeps the same PMSOriginal; InferenceTime and Accepted start at
        /// their defaults in the copy.
        /// </summary>
        public PMLogErrorCorrectingSequence Clone()
        {
            var temp = new PMLogErrorCorrectingSequence(PMSOriginal);
            foreach (PMLogCorrectingAction a in Actions)
            {
                temp.Actions.Add(a.Clone());
            }
            return temp;
        }

        /// <summary>
        /// Leaves this sequence unchanged and appends a itself, not a clone, to the copy, so a
        /// stays shared with the caller.
        /// </summary>
        public PMLogErrorCorrectingSequence CreateNewHypothesis(PMLogCorrectingAction a)
        {
            PMLogErrorCorrectingSequence returnvalue = this.Clone();
            returnvalue.Actions.Add(a);
            return returnvalue;
        }

        public PMLogErrorCorrectingSequence(PMTrace s)
        {
            this.PMSOriginal = s;
        }

        /// <summary>
        /// Summed on each read; each action caches its own value.
        /// </summary>
        public double penalization
        {
            get
            {
                double p = 0;
                foreach (var a in Actions)
                {
                    p += a.penalizacion;
                }
                return p;
            }
        }

        /// <summary>
        /// Orders by total penalty, lowest first; any other object compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            PMLogErrorCorrectingSequence nct = obj as PMLogErrorCorrectingSequence;
            if (nct != null)
            {
                return this.penalization.CompareTo(nct.penalization);
            }
            else return 0;
        }

        public string ToSequence()
        {
            List<string> list = sample.Events.Select(a => a.ActivityName).ToList();
            return string.Join(", ", list);
        }

        public override string ToString()
        {
            return this.ToSequence();
        }
    }

    /// <summary>
    /// Base of all edits: holds the trace before and after, the target position and a penalty
    /// computed on first read.
    /// </summary>
    [DataContract]
    [System.Serializable]
    public abstract class PMLogCorrectingAction : IComparable
    {
        [DataMember]
        public string OperationId = "UNKNOWN";
        public string SampleID;
        [DataMember]
        private double _calcpenalization = Double.NaN;

        [DataMember]
        public PMTrace sampleBefore = null;

        [DataMember]
        public PMTrace sampleAfter = null;
        /// <summary>
        /// -1 means no position; subclass ToString methods then use the base rendering.
        /// </summary>
        [DataMember]
        public int pos = -1;


        public abstract PMLogCorrectingAction Clone();

        public PMLogCorrectingAction(string id, PMTrace _pms)
        {
            OperationId = id;
            this.sampleBefore = _pms;
        }

        public abstract void Correct();
        protected abstract double ComputePenalization();
        public double penalizacion
        {
            get
            {
                if (Double.IsNaN(_calcpenalization))
                {
                    _calcpenalization = ComputePenalization();
                }
                return _calcpenalization;
            }
        }
        public override string ToString()
        {
            List<string> list = sampleBefore.Events.Select(a => a.ActivityName).ToList();
            return OperationId + " => " + string.Join(", ", list);
        }
        public int CompareTo(object obj)
        {
            PMLogCorrectingAction nct = obj as PMLogCorrectingAction;
            if (nct != null)
            {
                return this.penalizacion.CompareTo(nct.penalizacion);
            }
            else return 0;
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Two actions are equal when their rendered strings match, so for the subclasses the
        /// operation, penalty, trace and bracketed position must all agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            PMLogCorrectingAction tmp = obj as PMLogCorrectingAction;
            if (tmp != null)
                return tmp.ToString().Equals(this.ToString());
            return base.Equals(obj);
        }
    }
    /// <summary>
    /// 
    /// Not Über thread_safe
    /// 
    /// </summary>
    public class PMLogErrorCorrectingHypothesysCollection
    {

        /// <summary>
        /// Only the size of this list is exposed, through Count.
        /// </summary>
        private LinkedList<PMLogErrorCorrectingSequence> seq = new LinkedList<PMLogErrorCorrectingSequence>();

        public int Count => seq.Count;
    }
}
