/*
 * Builds a TPA from one trace. Events are ordered by start and split into groups of overlapping
 * events; each event becomes a node, and each pair of consecutive groups becomes a transition from
 * the earlier group to the later one. The TPA class adds every node and transition to its template
 * and logs a pointer for it in a registry, with pluggable functions deciding what each pointer
 * keeps.
 */
using PMCode.log;
using System;
using System.Collections.Generic;
using System.Linq;

using Telvatia.Utils.Metadata;
using PMCode.models;
using PMCode.models.tpa;

namespace PMCode.core.algorithm.palia.ipalia
{
    public class PrefixTreeAceptor
    {
        public iTPAModel CreateModel(PMTrace t, IPMLog log)
        {
            var model = new TPA();


            PMEvent[] act = null;

            // Sorting by Start is required because grouping compares each event only with the
            // current group.
            var c = groupParallelEvents(t.Events.OrderBy(d => d.Start));


            foreach (var grp in c)
            {
                foreach (var evs in grp)
                {
                    var n = model.AddNodeFromEvent(evs);
                }
                // The first group has no predecessor, so transitions start from the second group.
                if (act != null)
                {
                    var t1 = model.AddNodeTransitionFromEvents(act, grp);
                }
                act = grp;
            }


            iTPAModel tpa = null;
            return tpa;
        }

        List<PMEvent[]> groupParallelEvents(IEnumerable<PMEvent> events)
        {

            // Example: A 0-10, B 5-12 and C 15-20 give [[A, B], [C]]; an empty input yields a
            // single empty group.
            var resultgroup = new List<PMEvent[]>();
            List<PMEvent> list = new List<PMEvent>();

            foreach (var e in events)
            {
                if (Intersect(list, e))
                {
                    list.Add(e);
                }
                else
                {
                    resultgroup.Add(list.ToArray());
                    list.Clear();
                    list.Add(e);
                }
            }

            resultgroup.Add(list.ToArray());

            return resultgroup;
        }

        bool Intersect(List<PMEvent> events, PMEvent ne)
        {
            // An empty group accepts any event, so the first event always starts the first group.
            if (events.Count == 0) return true;

            foreach (var e in events)
            {
                // The new event joins if any event already in the group ends after it starts, not
                // only the last one.
                if (e.End > ne.Start) return true;
            }

            return false;
        }
    }

    public class NodeTPA
    {
        public TPATemplate.Node Node { get; set; }
    }

    public class NodeTransitionTPA
    {
        public TPATemplate.NodeTransition Transition { get; set; }
    }


    public class TPA
    {
        public TPATemplate Model { get; set; } = new TPATemplate();
        public IPMEventRegistry eventregistry { get; set; } = new PMEventRegistryMemory();
        public IPMTransitionRegistry Transitionregistry { get; set; } = new PMTransitionRegistryMemory();


        public Func<PMEvent, NodeTPA> CopyMetaDataFunction = null;
        public Func<NodeTPA, NodeTPA> FuseMetaDataFunction = null;
        /// <summary>
        /// By default, node pointers keep the raw event and transition pointers keep only the trace
        /// id.
        /// </summary>
        public Func<PMEvent, PMEventPointer> EventRegistryFunction = PMEventPointer.CreateFromPMEvent;
        public Func<PMEvent[], PMEvent[], PMTransitionPointer> TransitionRegistryFunction = PMTransitionPointer.CreateOnlyTraceRegistry;

        public NodeTPA AddNodeFromEvent(PMEvent ev)
        {
            NodeTPA n = new NodeTPA()
            {
                Node = new TPATemplate.Node()
                { 
                    Id = ev.IDObject, 
                    Name = ev.ActivityName
                }
            };
            // When set, the copy function replaces the default node entirely, including its Id and
            // Name.
            if (CopyMetaDataFunction != null)
            {
                n = CopyMetaDataFunction(ev);
            }
            
            // Pointers accumulate under the event's IDObject, so events sharing an IDObject share
            // one registry entry.
            eventregistry.appendEvents(ev.IDObject, new PMEventPointerCollection(EventRegistryFunction(ev)));

            this.Model.Nodes.Add(n.Node);
            return n;
        }

        public NodeTransitionTPA AddNodeTransitionFromEvents(PMEvent[] or, PMEvent[] des, string expresion = "")
        {
            var n = new NodeTransitionTPA()
            {
                Transition = new TPATemplate.NodeTransition()
                {
                    Expression = expresion,
                    SourceNodes = or.Select(s => s.IDObject).ToList(),
                    EndNodes = des.Select(s => s.IDObject).ToList()
                }
            };


            
            Transitionregistry.appendTransitions(n.Transition.Id, new PMTransitionPointerCollection(TransitionRegistryFunction(or, des)));
            this.Model.NodeTransitions.Add(n.Transition);
            return n;


        }


    }
}
