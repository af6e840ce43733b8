/*
 * Static helpers for two mouse gestures on the diagram. The connect gesture starts with
 * IniciaConexion, which creates a rubber-band line in TPAviewer.LineaTransicion at a state's
 * centre or a transition's middle point. MueveLineaTransicion then stretches it on each move, and
 * on release CrearNuevasConexiones hit-tests the drop point, asks the viewer to add the connection
 * and removes the line. MueveJoin drags a join and re-anchors every arrow attached to it.
 */
using Telvatia.Utils.Geometry;

namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public static class ContextoConexion
    {
        public static void IniciaMovimientoJoin(System.Windows.Controls.Canvas e)
        {
           
        }

        public static void MueveJoin(System.Windows.Controls.Canvas item,
            VisualElements.Transicion t, double newTop, double newLeft)
        {
            item.SetValue(System.Windows.Controls.Canvas.TopProperty, newTop);
            item.SetValue(System.Windows.Controls.Canvas.LeftProperty, newLeft);

            // Centre of the join in canvas units, where the origin arrows end and the destination
            // arrows start.
            double x = newLeft + item.Width / 2;
            double y = newTop + item.Height / 2;
            // In the join form every arrow is a FlechaCurva, so the cast in this loop holds.
            foreach (VisualElements.FlechaCurva fc in t.conexionesOrigen.Values)

            {
                fc.SetDestino(new Punto(x, y));
                t.PintarTexto();
            }
            foreach (VisualElements.FlechaCurva fc in t.conexionesDestino.Values)
            {
                fc.SetOrigen(new Punto(x, y));
                t.PintarTexto();
            }
        }

        public static void MueveLineaTransicion(PMCode.view.tpa.TPAViewerEngine TPAviewer, Punto p)
        {
            // Null while no connection is being drawn, so stray moves are ignored.
            if (TPAviewer.LineaTransicion != null)
            {
                TPAviewer.LineaTransicion.X2 = p.X;
                TPAviewer.LineaTransicion.Y2 = p.Y;
            }
        }

        public static void CreaLineaTransicion(PMCode.view.tpa.TPAViewerEngine TPAviewer)
        {
            TPAviewer.LineaTransicion = new System.Windows.Shapes.Line();
            TPAviewer.LineaTransicion.Stroke = new
                System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

            TPAviewer.LineaTransicion.StrokeThickness = 2;

            // The new line replaces the previous reference; CrearNuevasConexiones removes it from
            // the canvas again.
            TPAviewer.cvbase.Children.Add(TPAviewer.LineaTransicion);
        }

        public static void IniciaConexion(PMCode.view.tpa.TPAViewerEngine TPAviewer, VisualElements.Estado item)
        {
            CreaLineaTransicion(TPAviewer);

            double left = (double)item.GetValue(System.Windows.Controls.Canvas.LeftProperty);
            double top = (double)item.GetValue(System.Windows.Controls.Canvas.TopProperty);

            TPAviewer.LineaTransicion.X1 = left + item.Width / 2;
            TPAviewer.LineaTransicion.Y1 = top + item.Height / 2;

            // Both ends start at the centre, so the line has zero length until the first move.
            TPAviewer.LineaTransicion.X2 = left + item.Width / 2;
            TPAviewer.LineaTransicion.Y2 = top + item.Height / 2;
        }

        public static void IniciaConexion(PMCode.view.tpa.TPAViewerEngine TPAviewer, VisualElements.Transicion item)
        {
            CreaLineaTransicion(TPAviewer);

            Punto p = item.getMiddlePoint();

            TPAviewer.LineaTransicion.X1 = p.X;
            TPAviewer.LineaTransicion.Y1 = p.Y;

            TPAviewer.LineaTransicion.X2 = p.X;
            TPAviewer.LineaTransicion.Y2 = p.Y;
        }

        public static void CrearNuevasConexiones(PMCode.view.tpa.TPAViewerEngine tve,
            System.Windows.UIElement origen, Punto pdestino)
        {
            // The type comparisons are exact, so only Estado, EstadoInicial and Transicion senders
            // create anything; the line is removed in every case.
            if (origen.GetType() == typeof(VisualElements.Estado)||
                origen.GetType() == typeof(VisualElements.EstadoInicial))
                CrearNuevasConexiones(tve, origen as VisualElements.Estado, pdestino);

            if (origen.GetType() == typeof(VisualElements.Transicion))
                CrearNuevasConexiones(tve, origen as VisualElements.Transicion, pdestino);

            tve.cvbase.Children.Remove(tve.LineaTransicion);
            tve.LineaTransicion = null;
        }

        public static void CrearNuevasConexiones(PMCode.view.tpa.TPAViewerEngine tve,
            VisualElements.Estado origen, Punto pdestino)
        {
            // A state under the drop point gets a new transition with the condition "(true)".
            // Failing that, a transition under the point gains the origin state as an extra
            // origin; otherwise nothing is added.
            VisualElements.Estado e = tve.getEstadoporpunto(pdestino);
            if (e != null)
            {
                tve.AddTransicion(origen.ID, e.ID, "(true)");
            }
            else
            {
                VisualElements.Transicion t = tve.getTransicionporpunto(pdestino);
                if (t != null)
                {
                    tve.AddOrigenaTransicion(origen.ID, t);
                }
            }
        }

        public static void CrearNuevasConexiones(PMCode.view.tpa.TPAViewerEngine tve,
            VisualElements.Transicion origen, Punto pdestino)
        {
            // From a transition only a drop on a state counts, and it adds that state as a further
            // destination.
            VisualElements.Estado e = tve.getEstadoporpunto(pdestino);
            if (e != null)
            {
                tve.AddDestinoaTransicion(e.ID,origen);
            }
        }
       

    }
}
