/*
 * Stores transition pointer collections per Guid in a dictionary, implementing the transition
 * registry's four storage operations.
 */
using System;
using System.Collections.Generic;
using PMCode.log;

namespace PMCode.core.algorithm.palia.ipalia
{
    public class PMTransitionRegistryMemory : PMTransitionRegistry
    {
        private Dictionary<Guid, PMTransitionPointerCollection> registry { get; set; } = new Dictionary<Guid, PMTransitionPointerCollection>();

        public override PMTransitionPointerCollection getTransitions(Guid id)
        {
            // Throws KeyNotFoundException for an id never set or already cleared.
            return registry[id];
        }

        public override void setTransitions(Guid id, PMTransitionPointerCollection ev)
        {

            // The stored collection gets a copy of the list, so the caller's list and Stats stay
            // independent of the registry.
            PMTransitionPointerCollection nuevo = new PMTransitionPointerCollection();
            nuevo.Transitions.AddRange(ev.Transitions);
            registry[id] = nuevo;

        }

        public override void appendTransitions(Guid id, PMTransitionPointerCollection ev)
        {
            // Existing entries grow in place; a first append goes through setTransitions and so
            // copies the list.
            if (registry.ContainsKey(id)) { registry[id].Transitions.AddRange(ev.Transitions); }
            else { setTransitions(id, ev); }
        }

        public override void ClearTransitions(Guid id)
        {
            if (registry.ContainsKey(id)) registry.Remove(id);
        }



    }
}
