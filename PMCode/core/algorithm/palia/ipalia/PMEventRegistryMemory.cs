/*
 * Keeps event pointer collections in a dictionary keyed by Guid.
 */
using System;
using System.Collections.Generic;
using PMCode.log;

namespace PMCode.core.algorithm.palia.ipalia
{
    public class PMEventRegistryMemory : PMEventRegistry
    {
        private Dictionary<Guid, PMEventPointerCollection> registry { get; set; } = new Dictionary<Guid, PMEventPointerCollection>();
        public override PMEventPointerCollection getEvents(Guid id)
        {
            // An unknown id throws KeyNotFoundException from the dictionary indexer.
            return registry[id];
        }

        public override void setEvents(Guid id, PMEventPointerCollection ev)
        {

            // Stores a new collection holding a copy of the pointer list, so later changes to the
            // caller's list do not reach the registry; the caller's Stats are not carried over.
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
            if (registry.ContainsKey(id)) registry.Remove(id);
        }


    }
}
