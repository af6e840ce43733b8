/*
 * Base mouse context for the diagram viewer: it receives the events that MouseMoveElement routes
 * from states, transitions and the canvas and turns them into highlighting, dragging and the
 * public click events. Entering and leaving an element toggles its highlight. A captured move
 * drags a state, clamped at the canvas's top-left, and pulls its transitions along, or it drags a
 * transition's join. Right clicks, double clicks and single clicks raise the state or transition
 * event when a handler is subscribed, and then mark the event handled.
 */
using ValdeLio.Common.Mouse;
namespace ValdeLio.Common.TPAControl.MouseContexts
{
    /// <summary>
    /// Clase de contexto de control de Ratón para el motor TPA.
    /// Gestiona el contexto de manipulación de los estados y las transiciones
    /// </summary>
    public class TPAViewMouseContext : MouseMoveElement
    {
        /// <summary>
        /// Variable que almacena el viewer TPA que agrega el contexto
        /// </summary>
        protected PMCode.view.tpa.TPAViewerEngine TPAviewer;

        /// <summary>
        /// Delegado para el evento StateClick
        /// </summary>
        public event StateClickEventHandler OnStateClick;

        /// <summary>
        /// Delegado para el evento StateDoubleClick
        /// </summary>
        public event StateClickEventHandler OnStateDoubleClick;

        /// <summary>
        /// Delegado para el evento TransitionClick
        /// </summary>
        public event TransitionClickEventHandler OnTransitionClick;

        /// <summary>
        /// Delegado para el evento TransitionDoubleClick
        /// </summary>
        public event TransitionClickEventHandler OnTransitionDoubleClick;


        /// <summary>
        /// Delegado para el evento StateClickRight
        /// </summary>
        public event StateClickEventHandler OnStateRightClick;


        /// <summary>
        /// Delegado para el evento TransitionClickRight
        /// </summary>
        public event TransitionClickEventHandler OnTransitionRightClick;


        /// <summary>
        /// Delegado para el evento RightClick
        /// </summary>
        public event RightClickEventHandler OnRightClick;


        /// <summary>
        /// Constructor por defecto. Asigna el motor TPA para que el Contexto ejerza influencia sobre él.
        /// </summary>
        /// <param name="eng"></param>
        public TPAViewMouseContext(PMCode.view.tpa.TPAViewerEngine eng)
        {
            TPAviewer = eng;
            // Registers this context on the viewer through ContextoRaton.
            TPAviewer.ContextoRaton = this;
        }

        /// <summary>
        /// Sobrecarga de AsignaElemento. Delega en la base.
        /// </summary>
        /// <param name="e"></param>
        /// <param name="button"></param>
        /// <param name="move"></param>
        /// <param name="enter"></param>
        public override void AsignaElemento(System.Windows.UIElement e, bool button = true,
             bool move = true, bool enter = true)
        {
            // Only delegates, passing button, move and enter through unchanged.
            base.AsignaElemento(e, button, move, enter);
        }

        /// <summary>
        /// Manipulador presiona ratón derecho sobre estado o transiciones
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_RightMouseDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            // Base handling runs first. Precedence goes state, then transition, then the general
            // OnRightClick, and a state or transition with no specific handler falls through to
            // OnRightClick; e.g. right-clicking a state when only OnRightClick is subscribed
            // raises it with the state as sender. Handled is set only when some handler ran.
            base.Handle_RightMouseDown(sender, args);

            if (sender is VisualElements.Estado)
            {
                if (OnStateRightClick != null)
                {
                    OnStateRightClick(sender as VisualElements.Estado, args);
                    args.Handled = true;
                    return;
                }
            }

            if (sender is VisualElements.Transicion)
            {
                if (OnTransitionRightClick != null)
                {
                    OnTransitionRightClick(sender as VisualElements.Transicion, args);
                    args.Handled = true;
                    return;
                }
            }

            if (OnRightClick != null)
            {
                OnRightClick(sender, args);
                args.Handled = true;
            }
        }

        /// <summary>
        /// Manipulador para el evento mouseenter
        /// Necesario para el control de propiedad de la selección según contexto.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void Handle_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
        {
            // Entering highlights the element, and the leave handler below clears it again.
            ContextoSeleccion.SeleccionaElemento(sender as System.Windows.UIElement);
        }

        /// <summary>
        /// Manipulador para el evento mouseleave
        /// Necesario para el control de propiedad de la selección según contexto.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public override void Handle_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
        {
            ContextoSeleccion.DeSeleccionaElemento(sender as System.Windows.UIElement);
        }

        /// <summary>
        /// Manipulador de mousesingledown.
        /// Sobrecarga de la implementacion por defecto.
        /// Delega en la base y seguidamente define lo que ha de hacerse si la acción es un
        /// inicio de movimiento sobre un estado o transición.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_MouseSingleDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            // After base handling, a state press calls the state-move start hook and a transition
            // press calls the join-move start hook.
            base.Handle_MouseSingleDown(sender, args);
            if (sender is VisualElements.Estado)
                MouseContexts.ContextoMovimentoEstado.IniciaMovimiento(sender as VisualElements.Estado);
            if (sender is VisualElements.Transicion)
            {
                MouseContexts.ContextoConexion.IniciaMovimientoJoin((sender as VisualElements.Transicion).Join);
            }
        }

        /// <summary>
        /// Manipulador para mousedoubleclick.
        /// Delega en la base y lanza el evento de doble click del estado o de la transición.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            // Unlike right-click there is no general fallback: a double click on anything other
            // than a state or transition with a subscribed handler gets only base handling.
            base.Handle_MouseDoubleClick(sender,args);
            if (sender is VisualElements.Estado)
            {
                if (OnStateDoubleClick != null)
                {
                    OnStateDoubleClick(sender as VisualElements.Estado, args);
                    args.Handled = true;
                    return;
                }
            }

            if (sender is VisualElements.Transicion)
            {
                if (OnTransitionDoubleClick != null)
                {
                    OnTransitionDoubleClick(sender as VisualElements.Transicion, args);
                    args.Handled = true;
                }
            }
                     
        }

        /// <summary>
        /// Manipulador del evento captured move. Esta clase aplica el movimiento el cual
        /// dependerá de si el elemento que origina el evento es una transición o un estado.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_CapturedMouseMove(object sender, System.Windows.Input.MouseEventArgs args)
        {
            System.Windows.UIElement e = sender as System.Windows.UIElement;
            // Offsets are divided by ZoomScala to get canvas units: with gOy 100, pointer Y 140 and
            // ZoomScala 2, newTop is 20, which is then added to the element's current Top.
            double newTop = (args.GetPosition(null).Y - gOy)/TPAviewer.ZoomScala;
            double newLeft = (args.GetPosition(null).X - gOx)/TPAviewer.ZoomScala;

            if (sender is VisualElements.Estado)
            {
                    double t = newTop +
                                   (double)e.GetValue(System.Windows.Controls.Canvas.TopProperty);
                    double l = newLeft +
                                  (double)e.GetValue(System.Windows.Controls.Canvas.LeftProperty);
               
                    // Positions are clamped at 0, so a state cannot go past the top or left edge.
                    // When a coordinate is clamped, gOy or gOx is left as it was, so the next offset
                    // is still measured from the position recorded before the clamp.
                    if (t < 0)
                    {
                        t = 0;
                    }
                    else
                    {
                        gOy = args.GetPosition(null).Y;
                    }
                    if (l < 0)
                    {
                        l = 0;
                    }
                    else
                    {
                        gOx = args.GetPosition(null).X;
                    }

                    e.SetValue(System.Windows.Controls.Canvas.TopProperty, t);
                    e.SetValue(System.Windows.Controls.Canvas.LeftProperty, l);

                    // The arrow ends follow the state's new centre.
                    MouseContexts.ContextoMovimentoEstado.MueveTransicionesEstado(sender as VisualElements.Estado, t, l,
                        this.TPAviewer.transicionesDestino, this.TPAviewer.transicionesOrigen);
                    
               
            }
            else // ES UNA TRANSICION
            {
                    

                VisualElements.Transicion t = sender as VisualElements.Transicion;

                // Only transitions with a join can be dragged; a single-arrow transition, or any
                // sender that is neither a state nor a transition, stays where it is.
                if (t != null && t.Join != null)
                {
                    double top = newTop +
                       (double)t.Join.GetValue(System.Windows.Controls.Canvas.TopProperty);
                    double left = newLeft +
                        (double)t.Join.GetValue(System.Windows.Controls.Canvas.LeftProperty);
                    // Unlike a state, the join is not clamped, and gOy and gOx are always updated.
                    gOy = args.GetPosition(null).Y;
                    gOx = args.GetPosition(null).X;
                    VisualElements.JoinTransicion j = t.Join;
                    MouseContexts.ContextoConexion.MueveJoin(j, t, top, left);
                }
                       
            }
        }

        /// <summary>
        /// Manipulador de mouseup.
        /// Incluye manipulación para los elementos base.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            //delegamos en la base
            base.Handle_MouseUp(sender, args);
            // Base handling runs first. A state click takes precedence over a transition click,
            // and Handled is set only when one of the two events is raised.
            if (OnStateClick != null && sender is VisualElements.Estado)
            {
                OnStateClick(sender as VisualElements.Estado, args);
                args.Handled = true;
            }
            else if (OnTransitionClick != null && sender is VisualElements.Transicion)
            {
                OnTransitionClick(sender as VisualElements.Transicion, args);
                args.Handled = true;
            }

        }
    }
}
