/*
 * Abstract base for the links drawn between states. Every link has its ends moved and its color
 * changed through three abstract methods, so callers redraw any kind of link the same way. Its
 * Alfa is clamped to 0..1 and applied as the opacity of the whole link element. The constants give
 * shared defaults: line thickness 2, head thickness 20, and a head correction of 8 that curved
 * links subtract from their length.
 */
using Telvatia.Utils.Geometry;
using System.Windows.Controls;
using System.Windows.Media;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Clase base para enlaces entre estados de elementos transsicion.
    /// </summary>
    public abstract class Flecha : ElementoTPA {
        /// <summary>
        /// Tamaña minimo de la flecha
        /// </summary>
        public const double TAMANYOMINIMO = 10;

        /// <summary>
        /// Color de linea por defecto
        /// </summary>
        public static Brush COLORLINEADEFAULT = new SolidColorBrush(Colors.Black);
        /// <summary>
        /// Grosor de linea por defecto
        /// </summary>
        public const double GROSORLINEADEFAULT = 2;
        /// <summary>
        /// Grosor de la cabeza por defecto
        /// </summary>
        public const double GROSORHEADDEFAULT = 20;

        /// <summary>
        /// Correccion del tamaño de las flechas de acuerdo al tamaño del estado
        /// </summary>
        public const double CorreccionHead = 8;
        /// <summary>
        /// Metodo abstracto para realizar la modificacion del punto origen del enlace
        /// </summary>
        /// <param name="p"></param>
        public abstract void SetOrigen(Punto p);
        /// <summary>
        /// Metodo abstracto para realizar la modificacion del punto destino del enlace
        /// </summary>
        /// <param name="p"></param>
        public abstract void SetDestino(Punto p);
        /// <summary>
        /// Metodo abstracto para realizar la modificacion del color del enlace
        /// </summary>
        /// <param name="color"></param>
        public abstract void SetLineColor(Brush color);
        /// <summary>
        /// Alfa en el enlace
        /// </summary>
        double _alfa = 1.0;
        /// <summary>
        /// Values outside 0..1 are clamped, so 2 becomes 1, and the result is applied on every
        /// assignment.
        /// </summary>
        public double Alfa
        {
            get
            {
                return _alfa;
            }
            set
            {
                if (value > 1.0)
                {
                    _alfa = 1.0;
                }
                else if (value < 0.0)
                {
                    _alfa = 0.0;
                }
                else
                {
                    _alfa = value;
                }
                ApplyAlfaValue();
            }
        }
        /// <summary>
        /// Aplica los valores de la alfa a la figura del enlace
        /// </summary>
        protected virtual void ApplyAlfaValue()
        {
            // Sets the opacity of the whole link element, so line and head fade together;
            // subclasses may override this.
            this.Opacity = this.Alfa;
        }

        /// <summary>
        /// Constructor de la clase abstracta.
        /// </summary>
        protected Flecha() : base()
        {
        }

    }
}
