/*
 * Adds a lazily filled id-to-node index on top of the inherited node list, so repeated lookups by
 * id skip a linear scan. The cache dictionaries are excluded from data-contract serialization and
 * start empty after deserialization.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using Telvatia.Utils.Geometry;

namespace PMCode.models.tpa
{
    [Serializable]
    public class TPATemplate2 : TPATemplate
    {
        /* Indice de apoyo para la busqueda de nodos por id*/
        [IgnoreDataMember]
        private Dictionary<Guid, Node> nodoscache = new Dictionary<Guid, Node>();
        [IgnoreDataMember]
        private Dictionary<Guid, List<NodeTransition>> origen = new Dictionary<Guid, List<NodeTransition>>();
        [IgnoreDataMember]
        private Dictionary<Guid, List<NodeTransition>> destino = new Dictionary<Guid, List<NodeTransition>>();
        public override Node FindNodebyId(Guid id)
        {
            // On a cache hit the node list is not read at all.
            if (nodoscache.ContainsKey(id))
                return nodoscache[id];
            // On a miss the whole list is re-indexed, picking up nodes added since the last fill,
            // then the lookup is retried; an id absent from Nodes still yields null.
            foreach (Node n in Nodes)
            {
                nodoscache[n.Id] = n;
            }
            if (nodoscache.ContainsKey(id))
                return nodoscache[id];
            return null;
        }

        public void InitCache()
        {
           
        }
    }
}
