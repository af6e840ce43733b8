/*
 * Draws a transition from a state back to itself as a circle beside the state, with a short arrow
 * head on it. Only one base point is kept, so setting the origin or the destination moves the same
 * point. Every change of base point or scale factor redraws the loop through PintarLinea. The
 * loop's size comes from the radius passed to the constructor, stored in correccion, multiplied by
 * the scale factor.
 */
using Telvatia.Utils.Geometry;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Flecha de ciclo, elemento de trasicion que apunta a si mismo
    /// </summary>
    public class FlechaCiclo : Flecha
    {
        /// <summary>
        /// Factor que genera el diametro total del enlace de una transicion ciclo
        /// </summary>
        public const double FactorCicloBase = 0.8;

        /// <summary>
        /// Punto de origen(y destino) del enlace.
        /// </summary>
        Punto punto;
        /// <summary>
        /// factor que mira hasta donde ha de llegar el diametro del enlace de una flecha ciclo
        /// </summary>
        public double correccion;
        /// <summary>
        /// Linea que simula el enlace
        /// </summary>
        Ellipse Linea;
        /// <summary>
        /// Cabeza del enlace
        /// </summary>
        Line Head;
        /// <summary>
        /// Factor de escala del ciclo
        /// </summary>
        double _factorciclo = FactorCicloBase;

        /// <summary>
        /// Cambio del color del enlace
        /// </summary>
        public Brush ColorLinea
        {
            // Recolors the loop and its head together; SetLineColor routes here.
            set { Linea.Stroke = value; Head.Stroke = value; }
        }

        /// <summary>
        /// cambio del punto de origen (y destino)
        /// </summary>
        public Punto PuntoBase
        {
            get { return punto; }
            set { punto = value;
                // Assigning the point redraws the loop at once with the current scale factor.
                PintarLinea(punto, _factorciclo);
            }
        }

        /// <summary>
        /// Cambio del grosor de la linea circular del enlace
        /// </summary>
        public double GrosorLinea
        {
            set { Linea.StrokeThickness = value; }
        }
        /// <summary>
        /// Cambio del grosor de la linea del head.
        /// </summary>
        public double GrosorHead
        {
            set { Head.StrokeThickness = value; }
        }
        /// <summary>
        /// Cambio del factor de escala de la ciclo.
        /// </summary>
        public double FactorCiclo
        {
            // Stores the factor and redraws around the current base point. Until this or PuntoBase
            // is set, the loop keeps the factor 1 used by the constructor.
            set { _factorciclo = value;
                PintarLinea(punto, _factorciclo);
            }
        }

        /// <summary>
        /// contructor
        /// </summary>
        /// <param name="p">Punto de origen (y destino)</param>
        /// <param name="_radioNodos">radio de los estados</param>
        public FlechaCiclo(Punto p,double _radioNodos) : base()
        {
            punto = p;
            this.correccion = _radioNodos;
            Linea = new Ellipse();
            Linea.StrokeThickness = Flecha.GROSORLINEADEFAULT;
            Linea.Stroke = new SolidColorBrush(Colors.Black);
            Head = new Line();
            Head.StrokeEndLineCap = PenLineCap.Triangle;
            Head.StrokeThickness = Flecha.GROSORHEADDEFAULT;
            Head.Stroke = Flecha.COLORLINEADEFAULT;
            // The first drawing uses factor 1. _factorciclo starts at FactorCicloBase (0.8), but
            // it is only applied on the next redraw.
            PintarLinea(p, 1);
            this.Children.Add(Linea);
            this.Children.Add(Head);
        }
        /// <summary>
        /// Metodo con la soluciones matematicas que dibuja la flecha ciclo.
        /// </summary>
        /// <param name="p"></param>
        /// <param name="factor"></param>
        public void PintarLinea(Punto p,double factor)
        {
            // Stores the point as the new base, so a direct call also changes what PuntoBase
            // returns.
            punto = p;
            Punto origen = p;
            Punto v1;
            v1 = new Punto(origen.X + correccion, origen.Y);
            Punto v2, v3;
            // v2 lies one radius above the base point, and v3 lies two radii above it.
            v2 = new Punto(origen.X,origen.Y - correccion);
            v3 = new Punto(v2.X, v2.Y-correccion);

            // The loop's bounding box is 2 × correccion × factor on each side.
            this.Linea.Height = correccion * 2 * factor;
            this.Linea.Width = correccion * 2 * factor;
            Canvas.SetLeft(this.Linea, v3.X);
            // The left edge is fixed at the base X, and the top is shifted so the circle's center
            // always stays one radius above the base point. This keeps v2 as the loop's leftmost
            // point for any factor. For example, base (100, 100), correccion 30 and factor 0.8
            // give a 48-unit circle at left 100 and top 40 - (48 - 60) / 2 = 46, centered at (124,
            // 70).
            Canvas.SetTop(this.Linea, v3.Y - (Linea.Height-correccion*2)/2);

            // The head is a 2-unit vertical segment ending 8 units above v2, from (100, 60) to
            // (100, 62) in that example. Its 20-thick triangle end cap turns it into an arrow
            // pointing down toward v2, and its position does not depend on the factor.
            Head.Y1 = v2.Y-8 - 2;
            Head.X1 = v2.X;
            Head.Y2 = v2.Y - 8;
            Head.X2 = v2.X;
        }

        public override void SetOrigen(Punto p)
        {
            // Both ends of a loop are the same point, so SetOrigen and SetDestino both move the
            // base point.
            this.PuntoBase = p;
        }

        public override void SetDestino(Punto p)
        {
            this.PuntoBase = p;
        }

        public override void SetLineColor(Brush color)
        {
            this.ColorLinea = color;
        }
    }
}
