/*
 * Draws a step as a rectangle twice as wide as it is tall, with an image layer and a word-wrapped
 * caption on top. Tamanyo is the height, and setting it resizes the outline, the image and the
 * container together.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;
using Telvatia.Utils.Geometry;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.viewers.tpaviewer.designer.TPAControl.VisualElements.Extensions
{
    public class EstadoCuadrado : Estado
    {
        #region Propierdades

        public override double Tamanyo
        {
            get { return nodo.Height; }
            set
            {
                IMGBorder.Height = value;
                IMGBorder.Width = value*2;

                nodo.Height = value;
                nodo.Width = value*2;

                Height = value;
                Width = value*2;
            }
        }

        public override Punto PuntoMedio
        {
            get
            {
                // Width is 2 * Tamanyo, so adding Tamanyo finds the horizontal centre: left 100,
                // top 50 and Tamanyo 40 give (140, 70). An element not placed on a Canvas reads
                // NaN here.
                double x = Canvas.GetLeft(this) + Tamanyo;
                double y = Canvas.GetTop(this) + Tamanyo/2;
                return new Punto(x, y);
            }
        }

        public override Punto Posicion
        {
            get
            {
                var p = new Punto();
                p = new Punto(Canvas.GetLeft(this), Canvas.GetTop(this));
                return p;
            }
        }

        #endregion

        public EstadoCuadrado(System.Guid id)
        {
            // No base constructor taking the id is called, so the parameterless one runs and the
            // id is assigned here.
            ID = id;

            // variable initialization

            nodo = new Rectangle();
            nodo.Fill = Estado.COLORBASE;
            nodo.StrokeThickness = 2;
            nodo.Stroke = new SolidColorBrush(Colors.Black);

            IMGBorder = new Rectangle();

            Img = new ImageBrush();
            IMGBorder.Fill = Img;
            Img.Stretch = Stretch.Uniform;
            // Tamanyo must be set after nodo and IMGBorder exist, since its setter writes their
            // sizes, and before the Viewbox is sized from nodo.
            Tamanyo = Estado.TAMANYOBASE;

            vb = new Viewbox();
            vb.Stretch = Stretch.Uniform;
            // The Viewbox is inset by MARGENVB on each side of the outline.
            vb.Height = nodo.Height - Estado.MARGENVB*2;
            vb.Width = nodo.Width - Estado.MARGENVB*2;
          

            Texto = new TextBlock();
            Texto.TextWrapping = TextWrapping.Wrap;
            Texto.MaxWidth = vb.Width*3/2;
            Texto.VerticalAlignment = VerticalAlignment.Center;
            Texto.HorizontalAlignment = HorizontalAlignment.Center;

            vb.Child = Texto;

            // GUI
            Canvas.SetTop(vb, Estado.MARGENVB);
            Canvas.SetLeft(vb, Estado.MARGENVB);
            // Z-order keeps the caption (4) above the image (3), which sits above the outline (2).
            Canvas.SetZIndex(vb, 4);

            Canvas.SetLeft(Texto, Estado.TAMANYOBASE/2);
            Canvas.SetTop(Texto, Estado.TAMANYOBASE/2);

            Canvas.SetZIndex(nodo, 2);
            Canvas.SetZIndex(IMGBorder, 3);

            Children.Add(vb);
            Children.Add(IMGBorder);
            Children.Add(nodo);
        }
    }
}
