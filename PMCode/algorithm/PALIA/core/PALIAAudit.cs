/*
 * Consistency checks over a TPATemplate that only report problems: each one writes to the default
 * application log at level -5 instead of throwing. Checks that need execution data wrap the
 * template in an InferredTPA and read its NodesExecutions and TransitionsExecutions, keyed by node
 * or transition Id. Audit chains the null-node, per-transition and orphan-execution checks, while
 * the per-node balance check is called separately.
 */
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;
using System;
using System.Linq;
using PMCode.core.localizations;

namespace PMCode.algorithm.PALIA.core
{
    public class PALIAAudit
    {
        public static void CompruebaTransicionesNodosNulos(TPATemplate res)
        {

            foreach (TPATemplate.NodeTransition tr in res.NodeTransitions)
            {
                // A null among the resolved source or end nodes means the transition points at a
                // node the template does not resolve, and only the transition Id is logged.
                if ((tr.getSourceNodes(res).Contains(null)) || (tr.getEndNodes(res).Contains(null)))
                {
                    Telvatia.Utils.Log.DefaultAppLog.Write(-5, "ERROR: TRANSICION " + tr.Id.ToString() + " Contiene NULOS");
                }
            }
        }

        public static void CompruebaNumeroTransicionesPorNodo(TPATemplate res)
        {
            //Se comprueba que el número de entradas por nodo sea igual al de transiciones que salen, con las ejecuciones de las transiciones

            InferredTPA tpa = new InferredTPA(res);

            foreach (TPATemplate.Node n in res.Nodes)
            {
                // The execution lists are read with the indexer, so every node and every exclusive
                // transition touching it must already have an entry.
                int _numnodos = tpa.NodesExecutions[n.Id].Count();
                int _numins = 0;
                int _numouts = 0; ;

                System.Collections.Generic.List<TPATemplate.NodeTransition> _lt = res.getExclusiveTransitionsfromSource(n.Id);

                foreach (TPATemplate.NodeTransition t in _lt)
                {
                    _numouts += tpa.TransitionsExecutions[t.Id].Count();
                }

                _lt = res.getExclusiveTransitionsfromEndNode(n.Id);

                foreach (TPATemplate.NodeTransition t in _lt)
                {
                    _numins += tpa.TransitionsExecutions[t.Id].Count();
                }

                // A node's execution count must equal the executions of its incoming transitions,
                // unless it is a starting node, and of its outgoing ones, unless it is final.
                // Example: 3 node executions with incoming 2+1=3 and outgoing 2 logs an error for
                // a non-final node.
                if ((((_numins != _numnodos) && (!n.IsStartingNode)) || ((_numouts != _numnodos) && (!n.IsFinalNode))))
                {
                    Telvatia.Utils.Log.DefaultAppLog.Write(-5, Translations.PALIATools_CompruebaNumeroTransicionesPorNodoError1 + " " + n.Name + " " + Translations.PALIATools_CompruebaNumeroTransicionesPorNodoError2);
                }
            }
        }

        /// <summary>
        /// This runs in the opposite direction to CompruebaTransicionesTotales: every execution key
        /// must resolve to a node or transition in res.data.
        /// </summary>
        public static void CompruebaEjecuciones(InferredTPA res)
        {
            //Comprobamos que todos los nodos que tienen ejecuciones asociadas también existen
            foreach (Guid nid in res.NodesExecutions.Keys)
            {
                if (res.data.FindNodebyId(nid) == null)
                {
                    Telvatia.Utils.Log.DefaultAppLog.Write(-5, Translations.PALIATools_CompruebaEjecucionesError1 + " " + nid.ToString() + " " + Translations.PALIATools_CompruebaEjecucionesError2);
                }
            }
            //Comprobamos que todas las transiciones que tienen ejecuciones asociadas también existen
            foreach (Guid nid in res.TransitionsExecutions.Keys)
            {
                if (res.data.FindNodeTransitionbyId(nid) == null)
                {
                    Telvatia.Utils.Log.DefaultAppLog.Write(-5, Translations.PALIATools_CompruebaEjecucionesError3 + " " + nid.ToString() + " " + Translations.PALIATools_CompruebaEjecucionesError4);
                }
            }
        }

        public static void Audit(TPATemplate res)
        {
            CompruebaTransicionesNodosNulos(res);
            CompruebaTransicionesTotales(res);
            InferredTPA tpa = new InferredTPA(res);
            CompruebaEjecuciones(tpa);
        }

        public static void CompruebaTransicionesTotales(TPATemplate res)
        {
            InferredTPA tpa = new InferredTPA(res);

            int total = 0;
            foreach (TPATemplate.NodeTransition T in res.NodeTransitions)
            {
                // Transitions with no execution entry are logged, and the rest add their execution
                // count to total.
                if (!(tpa.TransitionsExecutions.ContainsKey(T.Id)))
                {
                    Telvatia.Utils.Log.DefaultAppLog.Write(-5, Translations.PALIATools_CompruebaTransicionesTotalesError1 + " " + T.Id.ToString() + " " + Translations.PALIATools_CompruebaTransicionesTotalesError2);
                }
                else
                    total += tpa.TransitionsExecutions[T.Id].Count;
            }
        }
    }
}
