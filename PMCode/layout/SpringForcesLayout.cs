/*
 * Arranges the nodes of a process-model template with a force-directed simulation that moves the
 * positions stored in the template's Posiciones map. CalculateLayout seeds positions with
 * LinearLayout when none exist. It then repeats IteracionLayout up to Iteraciones times or until
 * the timeout: each pass computes every node's net force from the current positions, and only then
 * moves each node by C4 times its force. Linked nodes feel a logarithmic spring with rest length
 * C2, and every pair of distinct nodes also feels an inverse-square push. Finally the layout is
 * shifted to start at the configured point.
 */
using PMCode.models.tpa;

using Telvatia.Utils.Geometry;

using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.layout
{
    public class SpringForcesLayout
    {



        public int startXPosition = 0;
        public int startYPosition = 0;
        public int Iteraciones = 100;

        /// <summary>
        /// Wall-clock limit of one hour for the whole loop. It is checked only after each pass, so
        /// a started pass always completes.
        /// </summary>
        public TimeSpan timeout = new TimeSpan(1, 0, 0);

        public SpringForcesLayout(int _iteraciones, int _startXPos, int _startYPos)
        {
            Iteraciones = _iteraciones;

            startXPosition = _startXPos;
            startYPosition = _startYPos;
        }

        private TPATemplateGUI IteracionLayout(TPATemplateGUI tpa)
        {
            // Forces are gathered first and applied afterwards. This way each node's force uses
            // the positions at the start of the pass, not those of nodes already moved in it.
            Dictionary<Guid, Punto> nodesFuerzas = new Dictionary<Guid, Punto>();

            Dictionary<Guid, List<Guid>> relations = CalculaRelaciones(tpa.data);

            //cada nodo
            foreach (var cn in tpa.data.Nodes)
            {
                nodesFuerzas.Add(cn.Id, CalculaFuerzaNodo(tpa, cn));
            }

            foreach (var cn in nodesFuerzas.Keys)
            {
                // Each step is C4 (10) times the summed force, e.g. a net force of (1.5, -0.3)
                // moves a node by (15, -3).
                tpa.Posiciones[cn].X = tpa.Posiciones[cn].X + (SpringForcesLayout.C4 * nodesFuerzas[cn].X);
                tpa.Posiciones[cn].Y = tpa.Posiciones[cn].Y + (SpringForcesLayout.C4 * nodesFuerzas[cn].Y);
            }

            return tpa;
        }

        private Punto CalculaFuerzaNodo(TPATemplateGUI tpa, TPATemplate.Node n)
        {
            //por cada nodo relacionado
            //     sumar F
            //por cada nodo

            var fDev = new Punto(0, 0);

            // May list a node more than once when several transitions link it; only membership is
            // tested below.
            List<TPATemplate.Node> enlazados = GetRelatedNodes(tpa, n);

            foreach (TPATemplate.Node ar in tpa.data.Nodes)
            {
                if (ar.Id != n.Id)
                {

                    Punto fnAr = new Punto(0, 0);

                    if (enlazados.Contains(ar))
                    {
                        var fAdyc = CalculaFuerzaNodoAdyacente(tpa, n, ar);

                        fnAr.X = fnAr.X + fAdyc.X;
                        fnAr.Y = fnAr.Y + fAdyc.Y;
                    }

                    // Applied to every other node, linked or not, so a linked pair gets both the
                    // spring and the push.
                    var fNoAdyc = CalculaFuerzaNodoNoAdyacente(tpa, n, ar);

                    fnAr.X = fnAr.X + fNoAdyc.X;
                    fnAr.Y = fnAr.Y + fNoAdyc.Y;

                    fDev.X = fDev.X + fnAr.X;
                    fDev.Y = fDev.Y + fnAr.Y;


                }
            }

            return fDev;
        }

        /// <summary>
        /// Builds a symmetric adjacency map by id from every source-end pair of every transition,
        /// adding each pair in both directions and skipping repeats. A transition whose source is
        /// also its end records a self-relation.
        /// </summary>
        private Dictionary<Guid, List<Guid>> CalculaRelaciones(TPATemplate tpa)
        {
            Dictionary<Guid, List<Guid>> relations = new Dictionary<Guid, List<Guid>>();

            //cada transición
            //sourceNodes
            //endNodes
            foreach (var tr in tpa.NodeTransitions)
            {
                foreach (var sn in tr.SourceNodes)
                {
                    foreach (var sn2 in tr.EndNodes)
                    {
                        //nuevo camino
                        //añadir relación
                        if (relations.ContainsKey(sn))
                        {
                            if (!relations[sn].Contains(sn2))
                                relations[sn].Add(sn2);
                        }
                        else
                        {
                            relations.Add(sn, new List<Guid> { sn2 });
                        }

                        if (relations.ContainsKey(sn2))
                        {
                            if (!relations[sn2].Contains(sn))
                                relations[sn2].Add(sn);
                        }
                        else
                        {
                            relations.Add(sn2, new List<Guid> { sn });
                        }

                    }
                }
            }

            return relations;
        }

        /// <summary>
        /// C1 scales the spring, C2 is its rest length, C3 scales the push, and C4 converts force
        /// into movement.
        /// </summary>
        public static double C1 = 2;
        public static double C2 = 300;
        public static double C2M = 0.3;
        /// <summary>
        /// Evaluated once at type initialization, so changing C2 later leaves C3 at 3000.
        /// </summary>
        public static double C3 = 10 * C2;
        public static double C4 = 10;


        public static double K = 10;

        /// <summary>
        /// Each force component from one neighbor is clamped to this range before summing; the
        /// summed force is not clamped.
        /// </summary>
        public const double MAXFuerza = 20;
        public const double MINFuerza = -20;


        /// <summary>
        /// Scales K by the square root of the desired area per touching transition, e.g. a 400 by
        /// 100 area with 4 transitions gives 10 * sqrt(10000) = 1000.
        /// </summary>
        private double CalculaK(TPATemplateGUI tpa, TPATemplate.Node n)
        {

            var area = tpa.DesiredSize;

            var arestasEnlazadas = GetTransicionesdeNodo(tpa, n);


            var k = K * Math.Sqrt(area.X * area.Y / arestasEnlazadas);

            return k;

        }

        /// <summary>
        /// Counts each transition once if the node is among its sources or its ends, even when it
        /// is in both.
        /// </summary>
        private double GetTransicionesdeNodo(TPATemplateGUI tpa, TPATemplate.Node n)
        {
            double ntrans = 0;
            foreach (var tr in tpa.data.NodeTransitions)
            {
                if (tr.SourceNodes.Contains(n.Id) || tr.EndNodes.Contains(n.Id))
                    ntrans++;
            }

            return ntrans;
        }

        private Punto CalculaFuerzaAtraccion(TPATemplateGUI tpa, TPATemplate.Node n, Punto f, double k)
        {

            // Per axis, the squared offset divided by k, e.g. an offset of 20 with k = 10 gives
            // 40; the sign of the offset is lost.
            double fa = Math.Pow(f.X, 2) / k;
            double fb = Math.Pow(f.Y, 2) / k;

            if (f.X == 0)
                fa = 0;

            if (f.Y == 0)
                fb = 0;


            var devFuerza = new Punto(fa, fb);

            return devFuerza;

        }

        //--Fr(d) = -k2/d
        private Punto CalculaFuerzaRepulsion(TPATemplateGUI tpa, TPATemplate.Node n, Punto f, double k)
        {

            double fa = -1 * Math.Pow(k, 2) / f.X;
            double fb = -1 * Math.Pow(k, 2) / f.Y;

            // A zero offset would divide by zero, so that axis is set to 0 instead of an infinity.
            if (f.X == 0)
                fa = 0;

            if (f.Y == 0)
                fb = 0;


            var devFuerza = new Punto(fa, fb);

            return devFuerza;

        }

        private Punto CalculaFuerzaNodoAdyacente(TPATemplateGUI tpa, TPATemplate.Node n, TPATemplate.Node na)
        {
            //c1 * log(dij / c2)
            //dij --> distancia

            //longitud de la arista
            double longArista = tpa.Posiciones[na.Id].X - tpa.Posiciones[n.Id].X;
            double alturaArista = tpa.Posiciones[na.Id].Y - tpa.Posiciones[n.Id].Y;
            var dij1 = Math.Sqrt(Math.Pow(longArista, 2) + Math.Pow(alturaArista, 2));
            // Coincident nodes have no defined direction, so they exert no force on each other.
            if (dij1 == 0)
                return new Punto(0, 0);

            // Spring magnitude C1 * ln(d / C2) is zero at d = 300. Beyond that it is positive and
            // pulls n toward na; inside it is negative and pushes them apart. For example, d = 600
            // gives 2 * ln 2 ≈ 1.39.
            double fDev = C1 * Math.Log(dij1 / C2);

            // Projects the magnitude onto the axes along the offset from n to na, e.g. an offset
            // of (600, 0) gives (1.39, 0).
            double fA = longArista * fDev / dij1;
            double fB = alturaArista * fDev / dij1;
            //comprobar máximos y mínimos
            if (fA > SpringForcesLayout.MAXFuerza)
                fA = SpringForcesLayout.MAXFuerza;
            if (fA < SpringForcesLayout.MINFuerza)
                fA = SpringForcesLayout.MINFuerza;

            if (fB > SpringForcesLayout.MAXFuerza)
                fB = SpringForcesLayout.MAXFuerza;
            if (fB < SpringForcesLayout.MINFuerza)
                fB = SpringForcesLayout.MINFuerza;


            return new Punto(fA, fB);
        }

        private Punto CalculaFuerzaNodoNoAdyacente(TPATemplateGUI tpa, TPATemplate.Node n, TPATemplate.Node na)
        {
            //-c3 / dij^2

            //dij --> distancia

            //longitud de la arista
            double longArista = tpa.Posiciones[na.Id].X - tpa.Posiciones[n.Id].X;
            double alturaArista = tpa.Posiciones[na.Id].Y - tpa.Posiciones[n.Id].Y;


            var dij2 = Math.Sqrt(Math.Pow(longArista, 2) + Math.Pow(alturaArista, 2));
            if (dij2 == 0)
                return new Punto(0, 0);

            // Always points away from na, e.g. d = 100 gives -3000 / 10000 = -0.3 along the
            // offset. Very close nodes can reach the clamp.
            double fDev = -1 * C3 / Math.Pow(dij2, 2);
            double fA = longArista * fDev / dij2;
            double fB = alturaArista * fDev / dij2;

            //comprobar máximos y mínimos
            if (fA > SpringForcesLayout.MAXFuerza)
                fA = SpringForcesLayout.MAXFuerza;
            if (fA < SpringForcesLayout.MINFuerza)
                fA = SpringForcesLayout.MINFuerza;

            if (fB > SpringForcesLayout.MAXFuerza)
                fB = SpringForcesLayout.MAXFuerza;
            if (fB < SpringForcesLayout.MINFuerza)
                fB = SpringForcesLayout.MINFuerza;


            return new Punto(fA, fB);
        }



        /// <summary>
        /// Collects the node objects on the other side of every transition touching n: sources
        /// where n is an end and ends where n is a source, leaving out n itself.
        /// </summary>
        private List<TPATemplate.Node> GetRelatedNodes(TPATemplateGUI tpa, TPATemplate.Node n)
        {
            List<TPATemplate.Node> relatedNodes = new List<TPATemplate.Node>();

            foreach (var tr in tpa.data.NodeTransitions)
            {
                if (tr.EndNodes.Contains(n.Id))
                {
                    foreach (var sn in tr.getSourceNodes(tpa.data))
                    {
                        if (n.Id != sn.Id)
                            relatedNodes.Add(sn);
                    }
                }
                if (tr.SourceNodes.Contains(n.Id))
                {
                    foreach (var en in tr.getEndNodes(tpa.data))
                    {
                        if (n.Id != en.Id)
                            relatedNodes.Add(en);
                    }
                }
            }



            return relatedNodes;
        }

        public TPATemplateGUI CalculateLayout(TPATemplateGUI tpa)
        {

            // An empty position map means the template was never laid out, so LinearLayout
            // supplies starting points for the simulation.
            if (tpa.Posiciones.Count == 0)
            {
                LinearLayout ll = new LinearLayout();
                tpa = ll.CalculateLayout(tpa);
            }

            var start = DateTime.Now;
            for (int a = 0; a < Iteraciones; a++)
            {

                tpa = IteracionLayout(tpa);

                if (DateTime.Now > start + timeout)
                {
                    break;
                }

            }


            // Shifts the finished layout to the configured start point. The forces depend only on
            // relative offsets, so the shift does not change the shape.
            tpa.MoveTPAtoStartPoint(startXPosition, startYPosition);

            return tpa;
        }
    }
}
