/*
 * Draws the small marker where several links of one transition meet: a 15-unit canvas holding a
 * white-filled diamond crossed by an X. crearJoin builds and places the marker. Posicion reads its
 * center and Posicion0 its top-left corner. PintaJoin recolors the diamond while the cross stays
 * black.
 */
using Telvatia.Utils.Geometry;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Union entre varios enlaces de una transicion
    /// </summary>
    public class JoinTransicion : Canvas
    {
        /// <summary>
        /// Tamaño del diametro del circulo de la union
        /// </summary>
        public const double TAMANYOJOINDEFAULT = 15;
        /// <summary>
        /// Color del relleno de la union
        /// </summary>
        public static Brush COLORJOINDEFAULT = new SolidColorBrush(Colors.White);
        /// <summary>
        /// Grosor de la linea de la cruz
        /// </summary>
        public const double JOINLINESTROKEDEFAULT = 2;
        /// <summary>
        /// Color de la union
        /// </summary>
        public void PintaJoin(Brush value)
        {
            // Only Polygon children, which here means the diamond, are refilled; the two cross
            // lines keep their black stroke.
            foreach (var element in this.Children)
            {
                Polygon p = element as Polygon;
                if (p != null)
                {
                    // Passing Transicion.COLORLINEADEFAULT restores the white default fill instead
                    // of using the line color; any other brush becomes the fill.
                    if (value.Equals(Transicion.COLORLINEADEFAULT))
                    {
                        p.Fill = COLORJOINDEFAULT;
                    }
                    else
                    {
                        p.Fill = value;
                    }
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        public JoinTransicion() : base() {
            this.Width = TAMANYOJOINDEFAULT;
            this.Height = TAMANYOJOINDEFAULT;
        }

        /// <summary>
        /// Contruccion de el objeto
        /// </summary>
        /// <param name="c2">Posicion de la figura join en el canvas de la maquina.</param>
        /// <returns></returns>
        public static JoinTransicion crearJoin(Punto c2)
        {
            // The given point becomes the marker's top-left corner, so reading Posicion afterwards
            // returns it shifted by (7.5, 7.5). The setter also puts the marker at z-index 4.
            JoinTransicion canvas = new JoinTransicion();
            canvas.Posicion= c2;
            // (7.5, 7.5) is the center of the 15-unit canvas.
            Punto pCentral = new Punto(7.5, 7.5);
            Polygon circulo = new Polygon();
            // The four vertices lie 15 units left of, above, right of and below the center: (-7.5,
            // 7.5), (7.5, -7.5), (22.5, 7.5) and (7.5, 22.5). The diamond is therefore twice the
            // canvas size and reaches past its edges.
            circulo.Points.Add(new System.Windows.Point(pCentral.X - TAMANYOJOINDEFAULT, pCentral.Y));
            circulo.Points.Add(new System.Windows.Point(pCentral.X, pCentral.Y - TAMANYOJOINDEFAULT));
            circulo.Points.Add(new System.Windows.Point(pCentral.X + TAMANYOJOINDEFAULT, pCentral.Y));
            circulo.Points.Add(new System.Windows.Point(pCentral.X, pCentral.Y + TAMANYOJOINDEFAULT));
            canvas.Tamanyo = TAMANYOJOINDEFAULT;

            circulo.Stroke = new SolidColorBrush(Colors.Black);
            circulo.StrokeThickness = JOINLINESTROKEDEFAULT;
            circulo.Fill = COLORJOINDEFAULT;


            Line linea = new Line();
            linea.Stroke = new SolidColorBrush(Colors.Black);
            linea.StrokeThickness = JOINLINESTROKEDEFAULT;
            // The two lines form an X centered on the canvas, one from (2.5, 2.5) to (12.5, 12.5)
            // and the other from (12.5, 2.5) to (2.5, 12.5).
            linea.X1 = pCentral.X - 5;
            linea.Y1 = pCentral.Y - 5;
            linea.X2 = linea.X1 + 10;
            linea.Y2 = linea.Y1 + 10; ;

            Line linea2 = new Line();
            linea2.Stroke = new SolidColorBrush(Colors.Black);
            linea2.StrokeThickness = JOINLINESTROKEDEFAULT;
            linea2.X1 = linea.X1 + 10;
            linea2.Y1 = linea.Y1;
            linea2.X2 = linea.X1;
            linea2.Y2 = linea.Y1 + 10; ;

            // The diamond is added first, so the cross is drawn over it.
            canvas.Children.Add(circulo);
            canvas.Children.Add(linea);
            canvas.Children.Add(linea2);



            return canvas;
        }
        /// <summary>
        /// Posicion absoluta superior izquierda en el canvas
        /// </summary>
        public Punto Posicion0
        {
            get {
                return new Punto(Canvas.GetLeft(this), Canvas.GetTop(this));
            }
        }
        /// <summary>
        /// Posicion del punto central de la figura union
        /// </summary>
        public Punto Posicion
        {
            get
            {
                // Adds half the default size to the stored left and top. The offset stays 7.5 even
                // if Tamanyo is changed.
                return new Punto(Canvas.GetLeft(this) + 7.5, Canvas.GetTop(this) + 7.5);
            }
            set
            {
                Canvas.SetLeft(this, value.X );
                Canvas.SetTop(this, value.Y );
                Canvas.SetZIndex(this, 4);
            }

        }
        /// <summary>
        /// Tamaño del circulo de union
        /// </summary>
        public double Tamanyo
        {
            set
            {
                // Keeps the canvas square; the diamond and cross keep their fixed coordinates.
                this.Height = value;
                this.Width = value;
            }
            get { return this.Height; }
        }


    }
}
