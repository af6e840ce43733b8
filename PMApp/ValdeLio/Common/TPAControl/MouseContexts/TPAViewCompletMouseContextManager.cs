/*
 * Turns left-button presses, drags and releases on canvas elements into model edits, according to
 * a mode set from outside. In move mode it drags states and transition joins. In connection mode
 * it draws a temporary line from a state or transition and creates connections on release. A press
 * records the pointer and captures the mouse, captured moves apply zoom-scaled deltas, and the
 * release finishes any connection, drops capture and raises click events. Double clicks open
 * pop-ups instead.
 */
using Telvatia.Utils.Geometry;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using ValdeLio.Common.TPAControl.VisualElements;

namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public class TPAViewCompletMouseContextManager : TPAViewMouseContext
    {
        /// <summary>
        /// MovimientoCanvas and Nulo have no case in the handlers here, so in those modes drags
        /// change nothing, though presses still capture the mouse and releases still raise click
        /// events.
        /// </summary>
        public enum EstadoContexto { MovimientoCanvas, Mover, Conexion, Nulo };

        private EstadoContexto Status = EstadoContexto.Mover;

        private enum AccionContexto { MovimientoCanvas, Movimiento, Conexion, Nulo };
        /// <summary>
        /// Written by captured moves and read on release to decide whether a connection was drawn;
        /// each press clears it before a new drag.
        /// </summary>
        private AccionContexto Accion = AccionContexto.Nulo;

        protected bool isMouseCaptured;

        /// <summary>
        /// Pointer position from the previous press or move, taken with GetPosition(null);
        /// ReleaseMouse sets both to -1.
        /// </summary>
        protected double _mouseVerticalPosition;
        protected double _mouseHorizontalPosition;

        public EstadoContexto getCurrentStatus()
        {
            return this.Status;
        }
        public void setStatus(EstadoContexto s)
        {
            this.Status = s;
        }

        public double mouseVerticalPosition { get { return _mouseVerticalPosition; } set { _mouseVerticalPosition = value; } }
        public double mouseHorizontalPosition { get { return _mouseHorizontalPosition; } set { _mouseHorizontalPosition = value; } }

        public TPAViewCompletMouseContextManager(PMCode.view.tpa.TPAViewerEngine eng) : base(eng)
        {
        }
        public event StateClickEventHandler OnStateClick;

        public event TransitionClickEventHandler OnTransitionClick;

        /// <summary>
        /// An element responds to dragging only after being registered here; LiberaElemento undoes
        /// the wiring.
        /// </summary>
        public void AsignaElemento(UIElement e)
        {
            e.MouseLeftButtonDown += new MouseButtonEventHandler(Handle_MouseDown);
            e.MouseMove += new MouseEventHandler(Handle_MouseMove);
            e.MouseLeftButtonUp += new MouseButtonEventHandler(Handle_MouseUp);

            e.MouseRightButtonDown += new MouseButtonEventHandler(Handle_RightMouseDown);

            e.MouseEnter += new MouseEventHandler(Handle_MouseEnter);
            e.MouseLeave += new MouseEventHandler(Handle_MouseLeave);

        }
        /// <summary>
        /// Removing fresh delegates works because delegates compare equal by target and method, so
        /// each -= detaches the handler AsignaElemento added.
        /// </summary>
        public void LiberaElemento(UIElement e)
        {
            e.MouseLeftButtonDown -= new MouseButtonEventHandler(Handle_MouseDown);
            e.MouseMove -= new MouseEventHandler(Handle_MouseMove);
            e.MouseLeftButtonUp -= new MouseButtonEventHandler(Handle_MouseUp);

            e.MouseRightButtonDown -= new MouseButtonEventHandler(Handle_RightMouseDown);

            e.MouseEnter -= new MouseEventHandler(Handle_MouseEnter);
            e.MouseLeave -= new MouseEventHandler(Handle_MouseLeave);
        }
        public override void Handle_CapturedMouseMove(object sender, MouseEventArgs args)
        {
            UIElement item = sender as UIElement;

            // The delta since the last event is divided by ZoomScala to turn pointer pixels into
            // canvas units: at zoom 2, a 30 px move shifts the element 15 units.
            double varVertical = (args.GetPosition(null).Y - mouseVerticalPosition) / TPAviewer.ZoomScala;
            double varHorizontal = (args.GetPosition(null).X - mouseHorizontalPosition) / TPAviewer.ZoomScala;

            double nY = varVertical + (double)item.GetValue(Canvas.TopProperty);
            double nX = varHorizontal + ((double)item.GetValue(Canvas.LeftProperty));

            // Estos han de estar aqui porque se ha detectado que los diferentes componentes pueden no estar actualizados en el momento de calcular los campos
            mouseVerticalPosition = args.GetPosition(null).Y;
            mouseHorizontalPosition = args.GetPosition(null).X;

            switch (Status)
            {
                case EstadoContexto.Mover:
                    // The is check also matches subclasses such as EstadoInicial and EstadoFinal;
                    // the state moves, then its incoming and outgoing transitions are dragged
                    // along.
                    if (sender is Estado)
                    {
                        item.SetValue(Canvas.TopProperty, nY);
                        item.SetValue(Canvas.LeftProperty, nX);
                        ContextoMovimentoEstado.MueveTransicionesEstado(sender as Estado, nY, nX, TPAviewer.transicionesDestino, TPAviewer.transicionesOrigen);
                        Accion = AccionContexto.Movimiento;
                    }
                    else
                    if (sender.GetType() == typeof(JoinTransicion))
                    {
                        Canvas jt = item as Canvas;// Aqui partimos que el join y el slinky son Canvas
                        item.SetValue(Canvas.TopProperty, nY);
                        item.SetValue(Canvas.LeftProperty, nX);
                        ContextoConexion.MueveJoin(jt, jt.Tag as Transicion, nY, nX);
                        Accion = AccionContexto.Movimiento;
                    }
                    else
                    if (sender.GetType() == typeof(Transicion) && ((sender as Transicion).Join != null))
                    {
                        // Dragging a transition that has a join moves the join instead, applying
                        // the delta to the join's own position rather than the transition's.
                        Transicion src = item as Transicion;
                        nY = varVertical + (double)src.Join.GetValue(Canvas.TopProperty);
                        nX = varHorizontal + ((double)src.Join.GetValue(Canvas.LeftProperty));

                        src.Join.SetValue(Canvas.TopProperty, nY);
                        src.Join.SetValue(Canvas.LeftProperty, nX);

                        ContextoConexion.MueveJoin(src.Join, src, nY, nX);

                        Accion = AccionContexto.Movimiento;
                    }

                    break;
                // Only redraws the temporary line to the pointer, measured in cvbase coordinates,
                // and marks the drag so the release will create connections.
                case EstadoContexto.Conexion:
                    Point p = args.GetPosition(TPAviewer.cvbase);
                    ContextoConexion.MueveLineaTransicion(TPAviewer, new Punto(p.X, p.Y));
                    Accion = AccionContexto.Conexion;
                    break;
            }
        }

        public override void Handle_RightMouseDown(object sender, MouseButtonEventArgs args)
        {

        }
        public override void Handle_MouseDown(object sender, MouseButtonEventArgs args)
        {
            // The first click of a double click has already gone through the single-press path and
            // captured the mouse.
            if (args.ClickCount > 1)
                Handle_MouseDoubleClick(sender, args);
            else
                Handle_MouseSingleDown(sender, args);
        }
        public override void Handle_MouseSingleDown(object sender, MouseButtonEventArgs args)
        {
            // The sender must be a Canvas, since capture is taken on the cast result.
            Canvas item = sender as Canvas;

            // Seeds the previous position so the first captured move measures from the press
            // point.
            mouseVerticalPosition = args.GetPosition(null).Y;
            mouseHorizontalPosition = args.GetPosition(null).X;

            Accion = AccionContexto.Nulo;
            isMouseCaptured = true;
            item.CaptureMouse();

            switch (Status)
            {
                case EstadoContexto.Mover:
                    // Exact type checks: an EstadoCuadrado from the flowchart engine skips
                    // IniciaMovimiento here, yet the captured-move handler, which uses is, still
                    // drags it.
                    if (sender.GetType() == typeof(Estado) || sender.GetType() == typeof(EstadoInicial) || sender.GetType() == typeof(EstadoFinal))
                        ContextoMovimentoEstado.IniciaMovimiento(sender as Estado);
                    else
                        if (sender.GetType() == typeof(JoinTransicion))
                        ContextoConexion.IniciaMovimientoJoin(sender as Canvas);
                    break;
                case EstadoContexto.Conexion:
                    // EstadoFinal is not listed, so no connection starts from a final state; a
                    // Transicion can also start one.
                    if (sender.GetType() == typeof(Estado) || sender.GetType() == typeof(EstadoInicial))
                    {
                        ContextoConexion.IniciaConexion(TPAviewer, sender as Estado);
                    }
                    if (sender.GetType() == typeof(Transicion))
                        ContextoConexion.IniciaConexion(TPAviewer, sender as Transicion);
                    break;
                case EstadoContexto.Nulo:
                    break;
            }
        }
        public override void Handle_MouseDoubleClick(object sender, MouseButtonEventArgs args)
        {
            // Only acts in move mode: opens the state or transition pop-up at the pointer,
            // deselects the clicked element and a join's transition, and releases the capture the
            // first click took.
            if (Status == EstadoContexto.Mover)
            {
                if (sender.GetType() == typeof(Estado))
                    ContextoPopUp.ShowEstadoPopUp(TPAviewer, sender as Estado, args.GetPosition(TPAviewer.cvbase));
                else
                    if (sender.GetType() == typeof(JoinTransicion))
                {
                    Canvas jt = sender as Canvas;
                    ContextoPopUp.ShowTransicionPopUp(TPAviewer, jt.Tag as Transicion, args.GetPosition(TPAviewer.cvbase));
                    ContextoSeleccion.DeSeleccionaElemento(jt.Tag as UIElement);
                }

                // A separate if rather than else, so a Transicion sender reaches this after
                // failing both checks above.
                if (sender.GetType() == typeof(Transicion))
                    ContextoPopUp.ShowTransicionPopUp(TPAviewer, sender as Transicion, args.GetPosition(TPAviewer.cvbase));

                ContextoSeleccion.DeSeleccionaElemento(sender as UIElement);
                ReleaseMouse(sender as UIElement);
            }
        }
        public override void Handle_MouseUp(object sender, MouseButtonEventArgs args)
        {
            UIElement item = sender as UIElement;
            // Creates connections only after a connection drag, then always releases capture and
            // raises the click event, so a finished drag also counts as a click.
            switch (Status)
            {
                case EstadoContexto.Conexion:
                    if (Accion == AccionContexto.Conexion)
                    {
                        Point finP = args.GetPosition(TPAviewer.cvbase);
                        ContextoConexion.CrearNuevasConexiones(TPAviewer, item, new Punto(finP.X, finP.Y));
                    }
                    break;
            }
            ReleaseMouse(item);
            GenerateClickEvent(sender, args);
        }
        /// <summary>
        /// Raises nothing when no handler is subscribed; the return keeps a single sender from
        /// raising both events.
        /// </summary>
        private void GenerateClickEvent(object sender, MouseButtonEventArgs args)
        {
            if (sender != null)
            {
                if (sender is Estado)
                {
                    if (OnStateClick != null)
                    {
                        OnStateClick(sender as Estado, args);
                        return;
                    }
                }
                if (sender is Transicion)
                {
                    if (OnTransitionClick != null)
                    {
                        OnTransitionClick(sender as Transicion, args);
                    }
                }
            }
        }
        /// <summary>
        /// Clearing isMouseCaptured and the capture ends the drag begun in Handle_MouseSingleDown.
        /// </summary>
        public virtual void ReleaseMouse(UIElement item)
        {
            isMouseCaptured = false;
            item.ReleaseMouseCapture();
            mouseVerticalPosition = -1;
            mouseHorizontalPosition = -1;
        }
    }
}
