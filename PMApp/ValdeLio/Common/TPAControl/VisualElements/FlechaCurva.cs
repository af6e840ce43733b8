/*
 * Draws a link between two points as a quadratic Bézier curve, with an optional arrow head near
 * its end. The end points are held in a Recta, and the curve's control point is the Destino of the
 * Recta that RectaPerpendicular builds from the midpoint and the curvature. Setting Origen,
 * Destino or Curvatura redraws everything through PintarLinea, while the thickness and color
 * setters change the shapes without recomputing any geometry. The head is placed from two nearby
 * positions that GeometriaHelper returns on the curve, and it stops short of the destination by
 * the node radius plus CorreccionHead.
 */
using Telvatia.Utils.Geometry;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Flecha usada para control de los enlaces en los diagramas
    /// </summary>
    public class FlechaCurva : Flecha
    {
        /// <summary>
        /// Factor que mira hasta donde ha de llegar el enlace de acuerdo al diametro de los estados enlazados
        /// </summary>
        public double correccion;
        /// <summary>
        /// Recta origen del enlace.
        /// </summary>
        Recta RectaBase;
        /// <summary>
        /// Curvatura aplicada de acuerdo a la recta.
        /// </summary>
        public double _curv = 0.01;
        /// <summary>
        /// Linea del enlace
        /// </summary>
        Path Linea = new System.Windows.Shapes.Path();
        /// <summary>
        /// Cabeza del enlace.
        /// </summary>
        Line Head = new Line();
        /// <summary>
        /// Curvatura del enlace
        /// </summary>
        public double Curvatura
        {
            set
            {
                // Stores the value and redraws from the current end points.
                _curv = value;
                PintarLinea(RectaBase, _curv);
            }
        }

        /// <summary>
        /// Cambio el grosor de la linea del enlace
        /// </summary>
        public double GrosorLinea
        {
            set { Linea.StrokeThickness = value; }
        }

        /// <summary>
        /// Cambio el grosor de la cabeza del enlace
        /// </summary>
        public double GrosorHead
        {
            set { Head.StrokeThickness = value;
            }
        }

        /// <summary>
        /// Cambio el color del enlace
        /// </summary>
        public Brush ColorLinea
        {
            // Recolors both the path and the head, even when the head was never added to the
            // children.
            set { Linea.Stroke = value; Head.Stroke = value; }
        }
        /// <summary>
        /// Define el estado o punto de origen del enlace
        /// </summary>
        public Punto Origen
        {
            get { return RectaBase.Origen; }
            // The Recta is changed in place, and the whole curve and head are recomputed.
            set { RectaBase.Origen = value;
                PintarLinea(RectaBase, _curv);
            }
        }
        /// <summary>
        /// Punto de destino del enlace
        /// </summary>
        public Punto Destino
        {
            get { return RectaBase.Destino; }
            set { RectaBase.Destino = value;
                PintarLinea(RectaBase, _curv);
            }
        }

        /// <summary>
        /// Read by the constructor and on every redraw. When false, the head is neither added nor
        /// positioned, and setting it to true later does not add it.
        /// </summary>
        public bool Hashead = true;

        /// <summary>
        /// Constructor de la flecha Curva
        /// </summary>
        /// <param name="StartPoint">Recta de origen para la generacion de la curva </param>
        /// <param name="EndPoint">Recta de destino para la generacion de la curva</param>
        /// <param name="_radioNodos">radio de los estados para la correccion de longitud de la flecha</param>
        public FlechaCurva(Punto StartPoint,Punto EndPoint,double _radioNodos, bool _Hashead) :base()
        {
            // Hashead and correccion are set before the first PintarLinea, because that method
            // reads both.
            Hashead = _Hashead;
            this.correccion = _radioNodos;
            Head.StrokeEndLineCap = PenLineCap.Triangle;
            GrosorHead = Flecha.GROSORHEADDEFAULT;
            GrosorLinea = Flecha.GROSORLINEADEFAULT;
            ColorLinea = Flecha.COLORLINEADEFAULT;
            // The base line must exist before the first draw; the children are added afterwards,
            // so the path already has its data.
            RectaBase = new Recta(StartPoint, EndPoint);
            PintarLinea(RectaBase, _curv);
            this.Children.Add(Linea);
            if (Hashead)
                this.Children.Add(Head);
        }
        /// <summary>
        /// Calcula las soluciones matematicas para la generacion de la flecha
        /// </summary>
        /// <param name="rectaBase"></param>
        /// <param name="curvatura"></param>
        public void PintarLinea(Recta rectaBase, double curvatura)
        {
            Recta r0 = rectaBase;
            // The curve starts at Origen, bends toward the Destino of the line that
            // RectaPerpendicular returns for the midpoint and the curvature, and ends at Destino.
            Recta normalR0 = r0.RectaPerpendicular(r0.PuntoMedio, curvatura );
            PathGeometry pathGeometry = new PathGeometry();
            QuadraticBezierSegment quadBezierSegment = new QuadraticBezierSegment();
            quadBezierSegment.Point1 = new System.Windows.Point(normalR0.Destino.X, normalR0.Destino.Y);
            quadBezierSegment.Point2 = new System.Windows.Point(r0.Destino.X, r0.Destino.Y);
            PathFigure pathFigure = new PathFigure();
            pathFigure.StartPoint = new System.Windows.Point(r0.Origen.X, r0.Origen.Y);
            pathFigure.Segments.Add(quadBezierSegment);
            pathGeometry.Figures.Add(pathFigure);
            Linea.Data = pathGeometry;
            if (Hashead)
            {
                double longi = GeometriaHelper.CalculaLongitudBezier(rectaBase.Origen, normalR0.Destino, rectaBase.Destino);
                // The fraction stops the head short of the destination by correccion plus
                // CorreccionHead out of the value longi. For example, longi 200 and radius 30 give
                // (200 - 30 - 8) / 200 = 0.81. When longi is 0 this double division gives an
                // infinite or NaN fraction instead of throwing.
                double correctedFLong = (longi - correccion - FlechaCurva.CorreccionHead) / longi;
                double step = 0.0005; //Rango de busqueda de la solucion
                // The head is a tiny segment between the positions the helper returns for the
                // fraction and for 0.0005 before it, such as 0.8095 and 0.81. Its 20-thick
                // triangle cap therefore points the way the curve runs at that spot.
                Punto draw = GeometriaHelper.CalculaBezierposition(correctedFLong, rectaBase.Origen, normalR0.Destino, rectaBase.Destino);
                Punto begin = GeometriaHelper.CalculaBezierposition(correctedFLong - step, rectaBase.Origen, normalR0.Destino, rectaBase.Destino);
                // Any exception while assigning the head coordinates is swallowed, and the head
                // stays where it was.
                try
                {
                    Head.Y1 = begin.Y;
                    Head.X1 = begin.X;
                    Head.Y2 = draw.Y;
                    Head.X2 = draw.X;
                }catch
                {

                }
            }    

        }

        public override void SetOrigen(Punto p)
        {
            // Routes through the Origen property so that the curve and head are redrawn.
            this.Origen = p;
        }

        public override void SetDestino(Punto p)
        {
            this.Destino = p;
        }

        public override void SetLineColor(Brush color)
        {
            this.ColorLinea = color;
        }
    }
}
