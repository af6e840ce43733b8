/*
 * Abstract transition registry keyed by Guid, whose fuse moves one id's transitions onto another,
 * plus a nested in-memory event registry with dictionary storage.
 */
using System;
using System.Collections.Generic;
using PMCode.log;

namespace PMCode.core.algorithm.palia.ipalia
{
    public abstract class PMTransitionRegistry : IPMTransitionRegistry
    {
        public abstract void appendTransitions(Guid id, PMTransitionPointerCollection ev);

        public abstract void ClearTransitions(Guid id);

        public abstract PMTransitionPointerCollection getTransitions(Guid id);

        public abstract void setTransitions(Guid id, PMTransitionPointerCollection ev);

        public virtual void FuseTransitions(Guid From, Guid To)
        {
            // Append must run before clear, otherwise From's transitions would be dropped.
            appendTransitions(To, getTransitions(From));
            ClearTransitions(From);
        }

        /// <summary>
        /// Reachable as PMTransitionRegistry.PMEventRegistryMemory; its method bodies match the
        /// top-level PMEventRegistryMemory, and getEvents throws on an unknown id.
        /// </summary>
        public class PMEventRegistryMemory : PMEventRegistry
        {
            private Dictionary<Guid, PMEventPointerCollection> registry { get; set; } = new Dictionary<Guid, PMEventPointerCollection>();
            public override PMEventPointerCollection getEvents(Guid id)
            {
                return registry[id];
            }

            public override void setEvents(Guid id, PMEventPointerCollection ev)
            {

                // Copies the incoming pointer list into a new collection, leaving the caller's
                // Stats behind.
                PMEventPointerCollection nuevo = new PMEventPointerCollection();
                nuevo.Events.AddRange(ev.Events);
                registry[id] = nuevo;

            }

            public override void appendEvents(Guid id, PMEventPointerCollection ev)
            {
                if (registry.ContainsKey(id)) { registry[id].Events.AddRange(ev.Events); }
                else { setEvents(id, ev); }
            }

            public override void ClearEvents(Guid id)
            {
                // Removing an absent id does nothing.
                if (registry.ContainsKey(id)) registry.Remove(id);
            }


        }
    }
}
