using System;
using System.Collections.Generic;
using System.Linq;
using PMCode.models.tpa;
using PMCode.models.tpa.attributes;
using PMCode.core.localizations;

namespace PMCode.algorithm.PALIA.core
{
    public class PALIACommon
    {
        /// <summary>
        /// Crea una transición anotada entre origen y destino con la expresión indicada.
        /// </summary>
        public static TPATemplate.NodeTransition CreateNodeTransition(TPATemplate tpa, List<TPATemplate.Node> origen, List<TPATemplate.Node> destino, Dictionary<Guid, HashSet<string>> expresion)
        {
            // The transition stores node ids resolved through the template, and its Expression
            // stays empty because the annotated results carry the condition instead.
            TPATemplate.NodeTransition _res = new TPATemplate.NodeTransition() { Id = Guid.NewGuid(), EndNodes = tpa.getListofNodes(destino), SourceNodes = tpa.getListofNodes(origen), Expression = "" };

            //En la transición se guarda la marca de tiempo de la primera ejecución del nodo destino.
            TPATemplate.Node e = destino.First();

            // The annotated view is built over the same template, so execution records added
            // through it land on tpa. The destination must already have at least one execution, or
            // the [0] index throws.
            InferredTPA anotadoinicial = new InferredTPA(tpa);

            // Only the first execution of the destination node is recorded. Its End must be set,
            // since .Value on an empty End throws.
            ExecutionTransition et = new ExecutionTransition()
            {
                sampleId = anotadoinicial.NodesExecutions[e.Id][0].SampleId,
                StartEvent = anotadoinicial.NodesExecutions[e.Id][0].Start,
                Duration = anotadoinicial.NodesExecutions[e.Id][0].End.Value - anotadoinicial.NodesExecutions[e.Id][0].Start
            };

            // Add throws if the new Id is already present, which a fresh Guid avoids.
            anotadoinicial.TransitionsExecutions.Add(_res.Id, new List<ExecutionTransition>() { et });

            InferredTPA.InferredNodeTransitionSkin _sc = new InferredTPA.InferredNodeTransitionSkin(_res);

            // The expression maps node ids to sets of result strings and is stored as annotated
            // results, not as the Expression text.
            _sc.Results.Value = expresion;
            return _res;
        }

        /// <summary>
        /// Crea una transición anotada entre origen y destino con la expresión indicada.
        /// </summary>
        public static TPATemplate.NodeTransition CreateNodeTransition(TPATemplate tpa, List<TPATemplate.Node> origen, List<TPATemplate.Node> destino, string expresion)
        {
            // Here the expression is kept as plain text in Expression, and no annotated results
            // are set.
            TPATemplate.NodeTransition _res = new TPATemplate.NodeTransition() { Id = Guid.NewGuid(), EndNodes = tpa.getListofNodes(destino), SourceNodes = tpa.getListofNodes(origen), Expression = expresion };

            //La ejecución de la transición se obtiene a partir del nodo destino.
            TPATemplate.Node e = destino.First();

            InferredTPA anotado = new InferredTPA(tpa);
            // The execution is derived from the destination node, so destino must hold at least
            // one node or First throws.
            ExecutionTransition et = anotado.GetExecutionTransition(e.Id);
            anotado.TransitionsExecutions.Add(_res.Id, new List<ExecutionTransition>() { et });

            return _res;
        }

        public static bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1)
        {
            return NodoCompatible(n0, n1, false);
        }

        /// <summary>
        /// Two nodes are compatible when they have the same name but different ids. The same id
        /// counts only when aceptaEquivalente is set. A null on either side always gives false.
        /// </summary>
        public static bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1, bool aceptaEquivalente)
        {
            if (n0 == null || n1 == null)
                return false;
            else if (aceptaEquivalente && n0.Id == n1.Id)
                return true;
            else
                return ((n0.Id != n1.Id) && (n0.Name.Equals(n1.Name)));
        }

        /// <summary>
        /// Each node of n0 needs some compatible node in n1. The match need not be one-to-one, so
        /// with equal counts two nodes of n0 may match the same node of n1.
        /// </summary>
        public static bool NodosCompatibles(List<TPATemplate.Node> n0, List<TPATemplate.Node> n1, bool AceptaEquivalente = false)
        {
            if (n0.Count != n1.Count)
                return false;
            else
            {
                foreach (TPATemplate.Node n in n0)
                {
                    if (PrimerNodoCompatible(n, n1, AceptaEquivalente) == null)
                        return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Equivalence by id is never accepted here, so n itself is left out of the result even
        /// when it is in ln.
        /// </summary>
        public static List<TPATemplate.Node> ListaNodosCompatibles(TPATemplate.Node n, List<TPATemplate.Node> ln)
        {
            List<TPATemplate.Node> _res = new List<TPATemplate.Node>();

            foreach (TPATemplate.Node sn in ln)
            {
                if (NodoCompatible(n, sn))
                    _res.Add(sn);
            }

            return _res;
        }

        /// <summary>
        /// Returns the first match in list order, or null when there is none. An empty list gives
        /// null.
        /// </summary>
        public static TPATemplate.Node PrimerNodoCompatible(TPATemplate.Node n, List<TPATemplate.Node> ln, bool AceptaEquivalente = false)
        {
            foreach (TPATemplate.Node sn in ln)
            {
                if (NodoCompatible(n, sn, AceptaEquivalente))
                    return sn;
            }

            return null;
        }

        /// <summary>
        /// This is true only for a single source and a single end that are the same node. The tpa
        /// argument is not used.
        /// </summary>
        public static bool isAutoTransicion(TPATemplate.NodeTransition t0, TPATemplate tpa)
        {
            return ((t0.EndNodes.Count == 1) && (t0.SourceNodes.Count == 1) && (t0.EndNodes[0] == t0.SourceNodes[0]));
        }

        /// <summary>
        /// With AceptaEquivalente false, the Ids must differ. The node checks that follow then
        /// only accept same-name nodes with different ids.
        /// </summary>
        public static bool TransicionCompatible(TPATemplate.NodeTransition t0, TPATemplate.NodeTransition t1, TPATemplate tpa, bool AceptaEquivalente)
        {
            if ((!AceptaEquivalente) && (t0.Id == t1.Id))
                return false;

            if (!(t0.Expression.Equals(t1.Expression)))
            {
                // Joined expressions are compared by result per source node. Every result of t0
                // must occur in t1, but t1 may have extra results, so the check is not symmetric.
                if (t0.Expression.Contains("&"))
                {
                    //Quiere decir que hay dos resultados distintos en esta transición. Lo vamos a tratar de forma individual:

                    Dictionary<Guid, String> _resultadost0 = SeparaResultadosdeTransicion(tpa, t0);
                    Dictionary<Guid, String> _resultadost1 = SeparaResultadosdeTransicion(tpa, t1);

                    foreach (String res in _resultadost0.Values)
                    {
                        if (!(_resultadost1.Values.Contains(res)))
                            return false;
                    }
                }
                else
                {
                    return false;
                }
            }

            //Se comprueba que los nodos fuente y destino sean compatibles.
            if ((t0.EndNodes.Count == t1.EndNodes.Count) && (t0.SourceNodes.Count == t1.SourceNodes.Count))
            {
                //Todos los nodos de T0 deben ser compatibles con uno de T1
                foreach (TPATemplate.Node n in t0.getSourceNodes(tpa))
                {
                    if (PrimerNodoCompatible(n, t1.getSourceNodes(tpa), AceptaEquivalente) == null)
                        return false;
                }

                foreach (TPATemplate.Node n in t0.getEndNodes(tpa))
                {
                    if (PrimerNodoCompatible(n, t1.getEndNodes(tpa), AceptaEquivalente) == null)
                        return false;
                }

                return true;
            }
            else
                return false;
        }

        public static bool TransicionCompatible(TPATemplate.NodeTransition t0, TPATemplate.NodeTransition t1, TPATemplate tpa)
        {
            return TransicionCompatible(t0, t1, tpa, false);
        }

        public static TPATemplate.NodeTransition ExisteTransicionCompatible(TPATemplate.NodeTransition T, List<TPATemplate.NodeTransition> lnt, TPATemplate sc)
        {
            foreach (TPATemplate.NodeTransition ln in lnt)
            {
                if (TransicionCompatible(ln, T, sc))
                    return ln;
            }

            return null;
        }

        /// <summary>
        /// Unlike TransicionCompatible, this compares the node ids themselves, and a transition is
        /// never equivalent to itself.
        /// </summary>
        public static bool TransicionEquivalente(TPATemplate.NodeTransition t0, TPATemplate.NodeTransition t1)
        {
            //Si son equivalentes, es que las transiciones tienen las mismas anotaciones y provienen de los mismos nodos fuente y destino,
            // aunque sean transiciones distintas
            if ((t0.Id != t1.Id) && (t0.Expression.Equals(t1.Expression)) && (t0.EndNodes.Count == t1.EndNodes.Count) && (t0.SourceNodes.Count == t1.SourceNodes.Count))
            {
                //Todos los nodos de T0 deben estar en T1
                foreach (Guid n in t0.SourceNodes)
                {
                    if (!(t1.SourceNodes.Contains(n)))
                        return false;
                }

                foreach (Guid n in t0.EndNodes)
                {
                    if (!(t1.EndNodes.Contains(n)))
                        return false;
                }

                return true;
            }
            else
                return false;
        }

        /// <summary>
        /// Returns the first equivalent transition in the template's order, or null.
        /// </summary>
        public static TPATemplate.NodeTransition ExisteTransicionEquivalente(TPATemplate.NodeTransition T, TPATemplate sc)
        {
            foreach (TPATemplate.NodeTransition ln in sc.NodeTransitions)
            {
                if (TransicionEquivalente(ln, T))
                    return ln;
            }

            return null;
        }


        /// <summary>
        /// The executions of n1 are merged into n0. Any failure is written as an error through v
        /// and swallowed, so the caller cannot tell that it failed.
        /// </summary>
        public static void FusionaNodeExecutions(TPATemplate _res, TPATemplate.Node n0, TPATemplate.Node n1, IVerbosity v)
        {
            try
            {
                //Ambos nodos están incluidos en la misma secuencia. Fundimos todos sus eventos
                InferredTPA anotado = new InferredTPA(_res);
                anotado.MergeNodesExecutions(n1.Id, n0.Id);

            }
            catch (Exception)
            {
                v.EscribeVerbosity(-1, Translations.PALIATools_ErrorFusionaNodeExecutions);
            }
        }

        /// <summary>
        /// Both ids must already have entries, or the indexer throws. The list for t1 is dropped
        /// after it has been appended.
        /// </summary>
        public static void FusionaTransitionExecutions(TPATemplate res, TPATemplate.NodeTransition t0, TPATemplate.NodeTransition t1)
        {
            //Se añaden las ejecuciones de t1 a las de t0 y se eliminan las de t1.
            InferredTPA anotado = new InferredTPA(res);
            anotado.TransitionsExecutions[t0.Id].AddRange(anotado.TransitionsExecutions[t1.Id]);
            anotado.TransitionsExecutions.Remove(t1.Id);
        }

        /// <summary>
        /// Each part of the expression is assigned to every source node whose name it starts with,
        /// after trimming. A part can therefore land under several nodes when one name is a prefix
        /// of another. Parts that match no source are dropped, and repeated parts are kept once.
        /// </summary>
        public static Dictionary<Guid, String> SeparaResultadosdeTransicion(TPATemplate sc, TPATemplate.NodeTransition T)
        {
            Dictionary<Guid, String> _res = new Dictionary<Guid, string>();

            String[] l = T.Expression.Split('&');

            HashSet<String> r = new HashSet<String>();

            foreach (String e in l)
                r.Add(e);

            List<TPATemplate.Node> origen = T.getSourceNodes(sc);

            foreach (TPATemplate.Node orig in origen)
            {
                if (orig != null)
                {
                    foreach (String resultado in r)
                    {
                        if (resultado.Trim().StartsWith(orig.Name))
                        {
                            if (_res.ContainsKey(orig.Id))
                                _res[orig.Id] = _res[orig.Id] + " & " + resultado.Trim();
                            else
                                _res[orig.Id] = resultado.Trim();

                        }
                    }
                }
            }

            return _res;
        }

        /// <summary>
        /// This only removes the node from the list. Transitions and executions that point to it
        /// are left as they are.
        /// </summary>
        public static void BorrarNodo(TPATemplate res, TPATemplate.Node n1)
        {
            res.Nodes.Remove(n1);
        }

        /// <summary>
        /// Determina si es una transición inútil:
        /// Si no tiene nodos fuente o no tiene nodos destino
        /// Si uno de sus nodos fuente vale null
        /// O si uno de sus nodos destino es null
        /// </summary>
        public static bool esTransicionInutil(TPATemplate.NodeTransition T, TPATemplate res)
        {
            // Null entries in the node lists usually come from ids that no longer resolve to a
            // node in res.
            if ((T.SourceNodes.Count == 0) || (T.EndNodes.Count == 0))
                return true;

            foreach (TPATemplate.Node n in T.getSourceNodes(res))
            {
                if (n == null)
                    return true;
            }


            foreach (TPATemplate.Node n in T.getEndNodes(res))
            {
                if (n == null)
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Comprueba que todas las transiciones son únicas. 
        /// Si se comprueba que alguna de ellas se repite varias veces, 
        /// Se actualizan las estructuras internas para eliminar las repetidas
        /// </summary>
        public static TPATemplate EliminaTransicionesRepetidas(TPATemplate res, IVerbosity v)
        {
            // Progress runs from 0 to the starting count. Because entries are removed, fewer
            // events may be written than that maximum.
            v.RestartValue(0, res.NodeTransitions.Count);

            for (int i = 0; i < res.NodeTransitions.Count; i++)
            {
                v.WriteNewEvent(Translations.PALIATools_ComprobandoTransicionesRepetidas);

                for (int j = i + 1; j < res.NodeTransitions.Count; j++)
                {
                    // The later duplicate j is folded into i, so the execution counts are kept on
                    // the surviving transition.
                    if (PALIACommon.TransicionEquivalente(res.NodeTransitions[i], res.NodeTransitions[j]))
                    {
                        //Trasmién lo que había en la repetida a la buena
                        PALIACommon.FusionaTransitionExecutions(res, res.NodeTransitions[i], res.NodeTransitions[j]);

                        res.NodeTransitions.RemoveAt(j);

                        // Together with the break, this rescans i from i+1 after each removal,
                        // until i has no duplicates left.
                        i--;//Para volver a comprobar posibles repeticiones de la buena
                        break;//Para volver a empezar.
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Comprueba si hay nodos no finales sin transiciones de salida
        /// </summary>
        public static bool ExistenNodosInutiles(TPATemplate res)
        {
            // Nodes that are not final and have no exclusive outgoing transition count as dead
            // ends. This check is identical to ExistenNodosSumidero.
            foreach (TPATemplate.Node n in res.Nodes)
            {
                if ((!n.IsFinalNode) && (res.getExclusiveTransitionsfromSource(n.Id).Count == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Elimina de la lista los nodos que valen null.
        /// </summary>
        public static TPATemplate EliminaNodosInutiles(TPATemplate res)
        {

            //Eliminamos los nodos que no existen
            for (int i = 0; i < res.Nodes.Count; i++)
            {
                // The i-- after RemoveAt keeps the loop from skipping the element that shifts into
                // position i.
                if ((res.Nodes[i] == null))
                {
                    res.Nodes.RemoveAt(i);
                    i--;
                }
            }

            return res;
        }

        public static TPATemplate EliminaTransicionesInutiles(TPATemplate res, IVerbosity v)
        {

            // Null nodes are dropped first, so that esTransicionInutil sees the current node list.
            res = PALIACommon.EliminaNodosInutiles(res);

            v.RestartValue(0, res.NodeTransitions.Count);

            //Eliminamos todas las transiciones inútiles
            for (int i = 0; i < res.NodeTransitions.Count; i++)
            {
                v.WriteNewEvent(Translations.PALIATools_EliminandoTransicionesInutiles);

                if (PALIACommon.esTransicionInutil(res.NodeTransitions[i], res))
                {
                    res.NodeTransitions.RemoveAt(i);
                    i--;
                }

            }

            return res;
        }

        public static bool ExistenNodosSumidero(TPATemplate res)
        {
            foreach (TPATemplate.Node n in res.Nodes)
            {
                if ((!n.IsFinalNode) && (res.getExclusiveTransitionsfromSource(n.Id).Count == 0))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Including the ids tells apart nodes that share a name. A source or end that does not
        /// resolve to a node throws here.
        /// </summary>
        public static String TransitionStringID(TPATemplate.NodeTransition T, TPATemplate sc)
        {
            String _res = "{" + String.Join(", ", T.getSourceNodes(sc).Select(n => n.Name + "-" + n.Id.ToString()).ToList()) + "}";
            _res = _res + " -" + T.Expression + "-> ";
            _res = _res + "{" + String.Join(", ", T.getEndNodes(sc).Select(n => n.Name + "-" + n.Id.ToString()).ToList()) + "}";

            return _res;
        }

        public static String TransitionString(TPATemplate.NodeTransition T, TPATemplate sc)
        {
            String _res = "{" + String.Join(", ", T.getSourceNodes(sc).Select(n => n.Name).ToList()) + "}";
            _res = _res + " -" + T.Expression + "-> ";
            _res = _res + "{" + String.Join(", ", T.getEndNodes(sc).Select(n => n.Name).ToList()) + "}";

            return _res;
        }

    }
}
