/*
 * Computes, stores and adjusts screen positions for the nodes of a wrapped template, keyed by node
 * id. Positions live in the template's metadata under a fixed key, so they travel with the
 * template rather than with this wrapper. A layout places nodes in columns, either following state
 * transitions outward from the starting nodes or one column per node. Positions can then be
 * shifted to a start point, bounded for sizing, or copied from another template by matching node
 * names.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Telvatia.Utils.Geometry;
using Newtonsoft.Json;

namespace PMCode.models.tpa
{
    public class TPAList<T> : List<T>
    {
        public new void Add(T item)
        {
            base.Add(item);
        }
    }

    public class TPATemplateGUI : TPATemplateSkin
    {
        /// <summary>
        /// Metadata key for the position dictionary; positions stored under any other key are not
        /// found.
        /// </summary>
        public const string POSITIONSDATAID = "PMSuite.models.tpa,TPATemplateGUI@Positions";
        private const double NodeXSeparation = 150;
        private const double NodeYSeparation = 150;
        private const double NodeXStartPoint = 100;
        private const double NodeYStartPoint = 100;
        private const double MarginDesiredSize = 100;
       
        public TPATemplateGUI(TPATemplate tpa):base(tpa)
        {
        }

        /// <summary>
        /// The getter reads the dictionary from metadata with an empty one supplied as default; the
        /// setter replaces the stored entry.
        /// </summary>
        public Dictionary<Guid, Punto> Posiciones { get => data.Metadata.GetorCreate<Dictionary<Guid, Punto>>(POSITIONSDATAID, new Dictionary<Guid, Punto>()) ; set => data.Metadata.Set(POSITIONSDATAID, value); }
        /// <summary>
        /// Takes the largest X and the largest Y over all positions and adds a 100 margin. For
        /// example, (100,100) and (250,400) give (350,500), and no positions give (100,100).
        /// </summary>
        public Punto DesiredSize { get {
                Punto res = new Punto(0, 0);
                foreach (Guid id in Posiciones.Keys)
                {
                    if (Posiciones[id].X>res.X) res.X = Posiciones[id].X;
                    if (Posiciones[id].Y > res.Y) res.Y = Posiciones[id].Y;
                }
                res.X += MarginDesiredSize;
                res.Y += MarginDesiredSize;
                return res;
            } }

        public void CreateLayout(bool statebased)
        {
            // The reset matters because calclulateNext treats any node that already has a position
            // as placed.
            Posiciones = new Dictionary<Guid, Punto>();
            double X = NodeXStartPoint;
            double off = 0;
            if (statebased)
            {
                // Columns grow breadth-first: X rises by 150 and off by 1 per column. The loop
                // ends when no reachable node is left unplaced, so nodes never reached from a
                // starting node get no position.
                List<TPATemplate.Node> ln = data.getStartingNodes();
                while (ln.Count > 0)
                {
                    calculatePoints(ln, X, off);
                    X += NodeXSeparation;
                    off += 1;
                    ln = calclulateNext(ln);
                }
            }
            else
            {
                // Each node gets its own column at X = 100, 250, 400… with Y = 100 + index. The
                // next-frontier result here is not used.
                foreach (TPATemplate.Node n in Nodes)
                {
                    List<TPATemplate.Node> ln = new List<TPATemplate.Node>() { n };
                    calculatePoints(ln, X, off);
                    X += NodeXSeparation;
                    off += 1;
                    ln = calclulateNext(ln);
                }
            }
        }
        /// <summary>
        /// Translates all nodes so the smallest X and Y land on (x,y). Every node must already have
        /// a position, or the indexer throws. With a minimum of (100,100) and a target of (10,20),
        /// the offsets are -90 and -80.
        /// </summary>
        public void MoveTPAtoStartPoint(int x, int y)
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;

            foreach (TPATemplate.Node n in data.Nodes)
            {
                Punto p = Posiciones[n.Id];
                if (p.X<minX)
                    minX = p.X;
                if (p.Y < minY)
                    minY = p.Y;
            }
            double offSetX = x - minX ;
            double offSetY = y - minY;
            foreach (TPATemplate.Node n in data.Nodes)
            {
                Posiciones[n.Id].X = Posiciones[n.Id].X +offSetX;
                Posiciones[n.Id].Y = Posiciones[n.Id].Y + offSetY;
            }
        }

        /// <summary>
        /// Collects the nodes of each end state whose transition's source state contains a node of
        /// ln, skipping placed and duplicate nodes.
        /// </summary>
        private List<TPATemplate.Node> calclulateNext(List<TPATemplate.Node> ln)
        {
            List<TPATemplate.Node> res = new List<TPATemplate.Node>();
            foreach (TPATemplate.Node n in ln)
            {
                foreach (TPATemplate.Transition t in data.Transitions)
                {
                    if (t.getSourceState(data).StateNodes.Contains(n.Id))
                    {
                        foreach (TPATemplate.Node o in t.getEndState(data).getStateNodes(data))
                        {
                            if ((!Posiciones.ContainsKey(o.Id)) && (!res.Contains(o)))
                            {
                                res.Add(o);
                            }
                        }
                    }
                }
            }
            return res;
        }

        private void calculatePoints(List<TPATemplate.Node> ln, double X, double off)
        {
            // The column's off shifts its first Y by one unit; within a column nodes sit 150
            // apart.
            double Y = NodeYStartPoint + off;
            foreach (TPATemplate.Node n in ln)
            {
                Posiciones[n.Id] = new Punto(X, Y);
                Y += NodeYSeparation;
            }
        }
        public void InfierePosicionesfromTemplate(TPATemplateGUI tpa)
        {
            // busca posiciones equivalentes en otro template, aplicable si hay nodos con el mismo nombre
            foreach (TPATemplate.Node n in data.Nodes)
            {
                TPATemplate.Node target = null;
                foreach (TPATemplate.Node m in tpa.data.Nodes)
                {
                    if (NodoCompatible(m, n, true))
                    {
                        target = m;
                        break;
                    }
                }
                // Only nodes already positioned are overwritten, taking the first compatible node
                // (same id, or different id with equal name).
                if (target != null && (Posiciones.ContainsKey(n.Id)) && (tpa.Posiciones.ContainsKey(target.Id)))
                {
                    // Copies the other template's coordinates into a new Punto instance.
                    Posiciones[n.Id] = new Punto(tpa.Posiciones[target.Id].X, tpa.Posiciones[target.Id].Y);
                }
            }
        }
        public static bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1)
        {
            return NodoCompatible(n0, n1, false);
        }
        public static bool NodoCompatible(TPATemplate.Node n0, TPATemplate.Node n1, bool aceptaEquivalente)
        {
            if (n0 == null || n1 == null)
                return false;
            if (aceptaEquivalente && n0.Id == n1.Id)
                return true;
            // Without equivalence accepted, nodes with the same id are never compatible; only
            // distinct ids with equal names match.
            return n0.Id != n1.Id && n0.Name.Equals(n1.Name);
        }
    }

}
