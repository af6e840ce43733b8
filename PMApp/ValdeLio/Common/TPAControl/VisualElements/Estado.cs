/*
 * Draws one state of the machine as a panel of stacked children: a round ring whose outline shows
 * selection, a circle of the same size painted with an icon brush, and a stretched box holding the
 * name. Z-indices put the name above the icon and the icon above the ring. Only the Guid
 * constructor builds these shapes, and every property then reads or resizes them directly. Alfa is
 * clamped to 0..1 and fades the ring outline and the name, while the fill stays opaque until Alfa
 * reaches zero. A fixed note is a bordered text box joined to the ring by a line; it is built or
 * removed whenever ToolTipFijoActivo or ToolTipFijoTexto changes, and it is reused while it stays
 * shown.
 */
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Posicion and PuntoMedio are read from the Canvas.Left and Canvas.Top values set on this
    /// element, so the element must be placed with those attached values for them to give numbers.
    /// </summary>
    public class Estado : ElementoTPA
    {
        /// <summary>
        /// Tamaño base de los estados, como poder crecer la imagen
        /// </summary>
        public static Double TAMANYOBASE = 60;
        /// <summary>
        /// margen superior izq dcha del texto
        /// </summary>
        public static int MARGENVB = 10;
        /// <summary>
        /// multiplicador del ancho para el disponible para el texto
        /// </summary>
        public static int TOOLTIPMULTIPLICADORANCHO = 4;
        /// <summary>
        /// multiplicador del alto para el disponible para el texto
        /// </summary>
        public static int TOOLTIPMULTIPLICADORALTO = 3;

        /// <summary>
        /// Color base del estado
        /// </summary>
        public static Brush COLORBASE = new SolidColorBrush(Colors.LightGray);

        /// <summary>
        /// Figura del nodo
        /// </summary>
        protected Shape nodo;
        /// <summary>
        /// Contenedor del texto
        /// </summary>
        protected Viewbox vb;

        /// <summary>
        /// Texto del ViewBox
        /// </summary>
        public TextBlock Texto;

        /// <summary>
        /// Figura dentro del estado
        /// </summary>
        protected Shape IMGBorder;
        /// <summary>
        /// ImageBrush de la figura
        /// </summary>
        public ImageBrush Img;
        /// <summary>
        /// ID de el estado
        /// </summary>
        public Guid ID;
        /// <summary>
        /// Nombre del estado
        /// </summary>
        public string Nombre
        {
            // Reads and writes the text block directly, so the Guid constructor must have run; the
            // parameterless constructor leaves Texto and all the shapes null.
            get { return Texto.Text; }
            set { Texto.Text = value; }
        }
        /// <summary>
        /// Estado de ser o no seleccionado en la maquinas
        /// </summary>
        bool _Selected = false;
        /// <summary>
        /// Only the ring's outline changes: thickness 2 in black when cleared, 6 in yellow when
        /// selected. Each assignment installs a new brush, so the outline opacity last set through
        /// Alfa is not kept, and a faded state needs Alfa set again after its selection changes.
        /// </summary>
        public bool Selected
        {
            get
            {
                return _Selected;
            }
            set
            {
                if (!value)
                {
                    nodo.StrokeThickness = 2;
                    nodo.Stroke = new SolidColorBrush(Colors.Black);
                }
                else
                {
                    nodo.StrokeThickness = 6;
                    nodo.Stroke = new SolidColorBrush(Colors.Yellow);
                }
                _Selected = value;
            }
        }
        /// <summary>
        /// Icono del estado, usado para cuando hay imagen suby dentro circulo.
        /// </summary>
        public ImageSource Icono
        {
            get
            {
                return Img.ImageSource;
            }
            set
            {
                // Swaps the source of the image brush that paints the inner circle, which repaints
                // it at once. The brush uses Stretch.Fill, so a non-square image is squeezed into
                // the circle's square bounds.
                Img.ImageSource = value;

            }
        }
        /// <summary>
        /// Color del circulo del estado
        /// </summary>
        public Brush ColorNodo
        {
            // Write-only: it replaces the ring's fill, and the start and end subclasses use it for
            // their colors.
            set { nodo.Fill = value; }
        }


        /// <summary>
        /// Alfa de la figura en el estado
        /// </summary>
        double _alfa = 1.0;
        /// <summary>
        /// Values outside 0..1 are clamped before they are stored, so 1.7 becomes 1 and -0.2
        /// becomes 0. The value is pushed to the shapes on every assignment, even when it has not
        /// changed.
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
        /// Metodo para aplicar el alfa
        /// </summary>
        protected virtual void ApplyAlfaValue()
        {
            // Fades only the ring outline and the name; the inner icon circle is not touched.
            nodo.Stroke.Opacity = this.Alfa;
            Texto.Opacity = this.Alfa;
            // The ring as a whole is either fully shown or hidden. With Alfa 0.3 the outline and
            // the name are drawn at 30% but the fill stays opaque; only at exactly 0 does the
            // whole ring, fill included, disappear.
            if (Alfa > 0)
            {
                nodo.Opacity = 1;
            }
            else
            {
                nodo.Opacity = 0;
            }
        }
       /// <summary>
       /// Obtiene el alto de la imagen en el estado
       /// </summary>
        public double ShapeHeight
        {
            get
            {
                return nodo.Height;
            }
        }
        /// <summary>
        /// Obtiene el ancho
        /// </summary>
        public double ShapeWidth
        {
            get
            {
                return nodo.Width;
            }
        }

        /// <summary>
        /// Cambia el tamaño de la circunferencia de el estado
        /// </summary>
        public virtual double Tamanyo
        {
            // Tamanyo keeps the ring square, so its height is the size, and ShapeHeight and
            // ShapeWidth return the same number.
            get { return nodo.Height; }
            // Sets the ring, the icon circle and this element to the same square size. The name
            // box and the text's maximum width keep the sizes computed in the constructor, and a
            // note already shown keeps its old placement.
            set
            {
                IMGBorder.Height = value;
                IMGBorder.Width = value;
                nodo.Height = value;
                nodo.Width = value;
                this.Height = value;
                this.Width = value;
            }
        }

        /// <summary>
        /// Obtiene la posicion de la coordenada superior izquierda del estado
        /// </summary>
        public virtual Punto Posicion
        {
            get
            {
                Punto ini = new Punto();
                // Canvas.GetLeft and Canvas.GetTop return NaN when no position has been set, and
                // that NaN is passed into the returned point.
                ini = new Punto(Canvas.GetLeft(this), Canvas.GetTop(this));
                return ini;
            }
        }

        /// <summary>
        /// Obtiene la posicion del punto central del estado
        /// </summary>
        public virtual Punto PuntoMedio
        {
            get
            {
                // The center is the top-left corner plus half the size: left 100, top 50 and size
                // 60 give (130, 80).
                double x = Canvas.GetLeft(this) + Tamanyo / 2;
                double y = Canvas.GetTop(this) + Tamanyo / 2;
                return new Punto(x, y);
            }
        }

        /// <summary>
        /// Define si el estado tiene tooltip permanente o solo en mouseover
        /// </summary>
        bool _toolTipFijoActivo = false;
        public bool ToolTipFijoActivo
        {
            get
            {
                return _toolTipFijoActivo;
            }
            set
            {
                _toolTipFijoActivo = value;
                // Turning the note on with empty text removes it instead of showing an empty box;
                // turning it off always tears the note down.
                if (value == true && ToolTipFijoTexto != "")
                {
                    setToolTipVisibility(true);
                }
                else
                {
                    setToolTipVisibility(false);
                }
            }
        }
        /// <summary>
        /// Hace visible o no el tooltip del estado
        /// </summary>
        /// <param name="value"></param>
        private void setToolTipVisibility(bool value)
        {
            // Showing builds the note, or refreshes it with the current text if it already exists.
            // Hiding drops all of its pieces, so the next show starts from new ones.
            if (value)
            {
                ConstruyeObjectosDelToolTip(this.ToolTipFijoTexto);
            }
            else
            {
                DestruyeObjectosDelToolTip();
            }
        }
        /// <summary>
        /// Texto que mostrara el tooltip del estado
        /// </summary>
        string _ToolTipFijoTexto = "";
        public string ToolTipFijoTexto
        {
            get
            {
                return _ToolTipFijoTexto;
            }
            set
            {
                // Null is stored as an empty string, so the checks below treat null and empty text
                // alike.
                if (value == null)
                {
                    _ToolTipFijoTexto = "";
                }
                else
                {
                    _ToolTipFijoTexto = value;
                }
                
                // A text change only touches the visuals while the note is active. When the note
                // is inactive the text is kept and shown on the next activation, and clearing the
                // text while the note is active removes it.
                if(this.ToolTipFijoActivo == true)
                {
                    if (_ToolTipFijoTexto != "")
                    {
                        setToolTipVisibility(true);
                    }
                    else
                    {
                        setToolTipVisibility(false);
                    }
                }
            }
        }
        /// <summary>
        /// Contenedor de los punto de anclas
        /// </summary>
       public List<Punto> PuntosAnclas = new List<Punto>();
        /// <summary>
        /// ToolTip con la informacion del tooltip
        /// </summary>
        Border toolTipBorder = null;
        /// <summary>
        /// Linea conectora 
        /// </summary>
        Line toolTipConnector = null;
        /// <summary>
        /// Texto del tooltip
        /// </summary>
        TextBlock textoToolTipTextblock = null;
        /// <summary>
        /// Constructor vacio
        /// </summary>
        public Estado() : base()
        {
        }
        /// <summary>
        /// Construye los objetos del tooltip
        /// </summary>
        /// <param name="txt"></param>
        private void ConstruyeObjectosDelToolTip(string txt = "")
        {
            // Each piece is created only once and then reused, so a second call while the note is
            // shown just replaces its text. The connector and border are placed from the ring's
            // size at the moment they are first built.
            if (textoToolTipTextblock == null)
            {

                textoToolTipTextblock = new TextBlock();
                textoToolTipTextblock.TextWrapping = TextWrapping.Wrap;
                textoToolTipTextblock.VerticalAlignment = VerticalAlignment.Top;
                textoToolTipTextblock.HorizontalAlignment = HorizontalAlignment.Left;
                textoToolTipTextblock.Margin = new Thickness(MARGENVB);
            }
            textoToolTipTextblock.Text = txt;

            if (toolTipConnector == null)
            {
                toolTipConnector = new Line();
                toolTipConnector.Stroke = new SolidColorBrush(Colors.Black);
                toolTipConnector.StrokeThickness = 1;
                // The connector runs from the ring's center to 15 units past its bottom-right
                // corner, for example from (30, 30) to (75, 75) at the base size of 60. With the
                // default z-index 0 it is drawn beneath the ring, so only the part outside the
                // circle is seen.
                toolTipConnector.X1 = this.nodo.Width / 2;
                toolTipConnector.Y1 = this.nodo.Height / 2;
                toolTipConnector.X2 = this.nodo.Width + 15;
                toolTipConnector.Y2 = this.nodo.Height + 15;
                toolTipConnector.Visibility = Visibility.Visible;
                this.Children.Add(toolTipConnector);
            }
            if (toolTipBorder == null)
            {
                toolTipBorder = new Border();
                toolTipBorder.Visibility = Visibility.Visible;
                toolTipBorder.BorderThickness = new Thickness(1);
                toolTipBorder.BorderBrush = new SolidColorBrush(Colors.Black);
                toolTipBorder.CornerRadius = new CornerRadius(MARGENVB);
                toolTipBorder.Background = new SolidColorBrush(Colors.White);
                toolTipBorder.Child = this.textoToolTipTextblock;
                // The note's top-left corner sits at the ring's bottom-right corner, which is (60,
                // 60) at base size. Its z-index 1 keeps it below the ring (2), the icon (3) and
                // the name (4) where they overlap.
                Canvas.SetTop(toolTipBorder, this.nodo.Height );
                Canvas.SetLeft(toolTipBorder, this.nodo.Width );
                Canvas.SetZIndex(toolTipBorder, 1);
                this.Children.Add(toolTipBorder);
            }
        }
        /// <summary>
        /// Elimina los objetos asociados al tooltip
        /// </summary>
        private void DestruyeObjectosDelToolTip()
        {
            // Each piece is removed only if it is present, so a call with no note shown changes
            // nothing. The text block is not a direct child but the border's content, so clearing
            // the field is enough to drop it.
            if (toolTipBorder != null)
            {
                this.Children.Remove(toolTipBorder);
                toolTipBorder = null;
            }
            if (toolTipConnector != null)
            {
                this.Children.Remove(toolTipConnector);
                toolTipConnector = null;
            }
            if (textoToolTipTextblock != null)
            {
                textoToolTipTextblock = null;
            }
        }
        /// <summary>
        /// contructor con id de composicion.
        /// </summary>
        /// <param name="_id"></param>
        public Estado(Guid _id) : base()
        {
            // The shapes are created before Tamanyo is set, because its setter sizes nodo and
            // IMGBorder. The name box is created after that, because its size is taken from the
            // ring's new height.
            this.ID = _id;
            nodo = new Ellipse();
            nodo.Fill = Estado.COLORBASE;
            nodo.StrokeThickness = 2;
            nodo.Stroke = new SolidColorBrush(Colors.Black);
            // The icon circle is painted with Img, so setting Icono later only swaps that brush's
            // source.
            IMGBorder = new Ellipse();
            Img = new ImageBrush();
            Img.Stretch = Stretch.Fill;
            IMGBorder.Fill = Img;
            this.Tamanyo = TAMANYOBASE;
            vb = new Viewbox();
            vb.Stretch = Stretch.Fill;
            // With size 60 and margin 10 the name box is 40 by 40. Stretch.Fill scales the text to
            // fill the box in both directions, so long and short names are stretched or squeezed
            // rather than clipped.
            vb.Height = nodo.Height - MARGENVB * 2;
            vb.Width = nodo.Width - MARGENVB*2;
            Texto = new TextBlock();
            Texto.TextWrapping = TextWrapping.Wrap;
            // Text wraps at 1.5 times the box width, 60 units at base size, before the view box
            // scales it.
            Texto.MaxWidth = vb.Width * 3 / 2;
            Texto.VerticalAlignment = VerticalAlignment.Center;
            Texto.HorizontalAlignment = HorizontalAlignment.Center;
            vb.Child = Texto;
            // The name box is inset by the margin from the top-left corner, which centers the
            // 40-wide box inside the 60-wide ring.
            Canvas.SetTop(vb, MARGENVB);
            Canvas.SetLeft(vb, MARGENVB);
            Canvas.SetZIndex(vb, 4);

            Canvas.SetLeft(Texto, Estado.TAMANYOBASE / 2);
            Canvas.SetTop(Texto, Estado.TAMANYOBASE / 2);
            // The z-indices stack the ring (2), the icon circle (3) and the name (4), so this
            // drawing order holds whatever order the children are added in.
            Canvas.SetZIndex(nodo, 2);
            Canvas.SetZIndex(IMGBorder, 3);
            this.Children.Add(vb);
            this.Children.Add(IMGBorder);
            this.Children.Add(nodo);
        }

    }
}
