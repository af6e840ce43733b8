/*
 * Adds a connection mode on top of the view mouse context. Status decides how each event is
 * handled: Mover passes presses and moves to the base drag handling, while Conexion starts a
 * rubber-band line on press, stretches it on captured moves and creates the connection on release
 * through ContextoConexion. Accion records that a captured move has happened in connection mode,
 * so a release without moving creates nothing. The base MouseUp always runs afterwards, so click
 * events still fire.
 */
using Telvatia.Utils.Geometry;
using ValdeLio.Common.Mouse;
using PMCode.view.tpa;

namespace ValdeLio.Common.TPAControl.MouseContexts
{
    /// <summary>
    /// Clase de contexto de control de Ratón para el motor TPA.
    /// Gestiona el contexto de manipulación de los estados y las transiciones
    /// </summary>
    public class TPAEngineMouseContext : TPAViewMouseContext
    {
        /// <summary>
        /// Acciones que puede registrar el contexto
        /// </summary>
        private enum AccionContexto
        {
            MovimientoCanvas,
            Movimiento,
            Conexion,
            Nulo
        }

        /// <summary>
        /// Estados en que puede encontrarse el contexto
        /// </summary>
        public enum EstadoContexto
        {
            /// <summary>
            /// Only Mover and Conexion have branches in the handlers; under MovimientoCanvas or
            /// Nulo, presses and moves do nothing and only the base MouseUp runs.
            /// </summary>
            MovimientoCanvas,
            Mover,
            Conexion,
            Nulo
        }

        /// <summary>
        /// Variable que contiene el estado en que se encuentra el contexto
        /// </summary>
        public EstadoContexto Status = EstadoContexto.Mover;

        /// <summary>
        /// Variable temporal que almacena la acción del contexto
        /// </summary>
        private AccionContexto Accion = AccionContexto.Nulo;

        /// <summary>
        /// Constructor por defecto. Asigna el motor TPA para que el Contexto ejerza influencia sobre él.
        /// </summary>
        /// <param name="eng"></param>
        public TPAEngineMouseContext(TPAViewerEngine eng)
            : base(eng)
        {

        }

        /// <summary>
        /// Manipulador de capturedmousemove en el canvas.
        /// Realiza una acción para el estado Conexion y delega en la base para
        /// el estado mover
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_CapturedMouseMove(object sender, System.Windows.Input.MouseEventArgs args)
        {
            //delegamos en la base
            if (Status == EstadoContexto.Mover)
            {
                base.Handle_CapturedMouseMove(sender, args);
            }
            else if (Status == EstadoContexto.Conexion)
            {
                // The position is taken relative to the base canvas, so the line end follows the
                // pointer in canvas units.
                System.Windows.Point p = args.GetPosition(TPAviewer.cvbase);
                ContextoConexion.MueveLineaTransicion(this.TPAviewer, new Punto(p.X, p.Y));
                Accion = AccionContexto.Conexion;
            }
        }

        /// <summary>
        /// Manipulador de mousesingledown.
        /// En caso del estado Mover, delega en la base.
        /// En caso de estado Conexion, captura el ratón e inicia la línea de conexión
        /// desde el estado o la transición pulsados
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_MouseSingleDown(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            //delegamos en la base
            if (Status == EstadoContexto.Mover)
            {
                base.Handle_MouseSingleDown(sender, args);
            }
            else if (Status == EstadoContexto.Conexion)
            {
                // Capturing the mouse on the pressed element sends the following moves to
                // Handle_CapturedMouseMove even after the pointer leaves that element.
                System.Windows.Controls.Canvas c = sender as System.Windows.Controls.Canvas;
                ep = true;
                c.CaptureMouse();
                // The type checks are exact: a state or the initial state starts the line at its
                // centre, and a transition starts it at its middle point.
                if (sender.GetType() == typeof(VisualElements.Estado)|| sender.GetType() == typeof(VisualElements.EstadoInicial))
                {
                    ContextoConexion.IniciaConexion(TPAviewer, sender as VisualElements.Estado);
                }
                if (sender.GetType() == typeof(VisualElements.Transicion)) 
                {
                    ContextoConexion.IniciaConexion(TPAviewer, sender as VisualElements.Transicion);
                }
            }
        }

        /// <summary>
        /// Manipulador de mouseup.
        /// En caso del estado Conexion, completa o anula la conexion.
        /// Después delega en la base.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="args"></param>
        public override void Handle_MouseUp(object sender, System.Windows.Input.MouseButtonEventArgs args)
        {
            if (Status == EstadoContexto.Conexion)
            {
                System.Windows.UIElement c = sender as System.Windows.UIElement;
                EstadoContexto t = Status;
                switch (t)
                {
                    case (EstadoContexto.Conexion):
                        {
                            if (Accion == AccionContexto.Conexion)
                            {
                                // The drop point is read on the base canvas, and sender is the
                                // element that captured the mouse on press, which becomes the
                                // origin of the new connection.
                                System.Windows.Point pdestino = args.GetPosition(this.TPAviewer.cvbase);
                                ContextoConexion.CrearNuevasConexiones(TPAviewer, c, new Punto(pdestino.X,pdestino.Y));
                            }
                            Accion = AccionContexto.Nulo;
                            break;
                        }
                }
            }//if
            // Runs in every status, after any connection has been made.
            base.Handle_MouseUp(sender, args);
        }


    }
}
