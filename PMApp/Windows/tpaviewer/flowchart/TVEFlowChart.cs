/*
 * Flowchart engine variant that draws ordinary states as squares, with start and end nodes using
 * their own state types.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.viewers.tpaviewer.designer.TPAControl.VisualElements.Extensions;
using Telvatia.Utils.Geometry;
using System;
using System.Windows.Controls;
using ValdeLio.Common.TPAControl.VisualElements;
 

namespace PMApp.Windows.tpaviewer.flowchart
{
    public class TVEFlowChart : TPAViewerEngine
    {
        public TVEFlowChart(Canvas _cv) : base(_cv)
        {
        }

        public override Estado getNodo(TPATemplate.Node n, Punto p)
        {
            Guid Id = n.Id;
            bool iniciador = n.IsStartingNode;
            bool finalizador = n.IsFinalNode;

            // Later checks win, so a node flagged both starting and final becomes an EstadoFinal.
            Estado nuevoEstado = null;
            nuevoEstado = new EstadoCuadrado(Id);
            if (iniciador)
                nuevoEstado = new EstadoInicial(Id);
            if (finalizador)
                nuevoEstado = new EstadoFinal(Id);

            // Z-index 1 draws states above canvas children left at the default z-index of 0.
            Panel.SetZIndex(nuevoEstado, 1);

            Canvas.SetLeft(nuevoEstado, p.X);
            Canvas.SetTop(nuevoEstado, p.Y);
            return nuevoEstado;
        }
    }
}
