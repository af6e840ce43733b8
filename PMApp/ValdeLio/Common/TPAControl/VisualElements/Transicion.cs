/*
 * Draws one transition of the diagram as WPF children of this element. With exactly one origin and
 * one destination it is a single curved arrow, or a loop when both ends share a connection id;
 * otherwise every origin arrow runs into a join shape and every destination arrow leaves from it.
 * CrearFlechas builds the arrows and the label from _Origenes and _Destinos and records which
 * arrow belongs to each connection id, so setOrigen and setDestino can move just that arrow's end
 * when a state is dragged. PintarTexto places the label near getMiddlePoint and has to run again
 * whenever an end or the join moves.
 */
using Telvatia.Utils.Geometry;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    public class Transicion : ElementoTPA
    {
        /// <summary>
        /// One end of the transition: the connection id that keys the arrow dictionaries, and the
        /// state it attaches to.
        /// </summary>
        public class Conexion
        {
            public System.Guid id;
            public Estado estado;
            /// <summary>
            /// Read on every access, so it always gives the state's current midpoint rather than
            /// where the state was when the connection was made.
            /// </summary>
            public Punto punto { get { return estado.PuntoMedio; } }
        }

        #region Constantes

        /// <summary>
        /// Loop size for the first self-loop; each further parallel loop adds FACTORSTEP, and
        /// curved arrows are spread apart in steps of CURVATURASTEP (see setFactorCurvatura).
        /// </summary>
        public static double FACTORCICLOBASE = 0.8;
        public static double CURVATURASTEP = 40.0;
        public static double FACTORSTEP = 0.4;

        public static System.Windows.Media.Brush COLORLINEADEFAULT = new
            System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.Black);

        #endregion
        /// <summary>
        /// Node radius passed to the constructor; every arrow receives it, and the loop label
        /// offset scales with it.
        /// </summary>
        public double correccion;

        public string TransitionText
        {
            get { return BoxText.Text; }
            // Text whose trimmed form ends in "=" is shown as empty, e.g. "x =" displays nothing
            // while "x = 1" displays as given.
            set 
            {
                if (value.Trim().EndsWith("="))
                {
                    BoxText.Text = "";
                }
                else BoxText.Text = value;
            }
        }

        public System.Guid ID;

        public System.Collections.Generic.List<Conexion> _Origenes = new System.Collections.Generic.List<Conexion>();
        public System.Collections.Generic.List<Conexion> _Destinos = new System.Collections.Generic.List<Conexion>();

        /// <summary>
        /// Maps a connection id to the arrow drawn for it; in the one-to-one case the same arrow is
        /// stored in both dictionaries, so moving either state reaches it.
        /// </summary>
        public System.Collections.Generic.Dictionary<System.Guid, Flecha> conexionesOrigen =
            new System.Collections.Generic.Dictionary<System.Guid, Flecha>();

        public System.Collections.Generic.Dictionary<System.Guid, Flecha> conexionesDestino =
            new System.Collections.Generic.Dictionary<System.Guid, Flecha>();

        /// <summary>
        /// Created only when there is more than one origin or destination; it stays null for
        /// single-arrow transitions.
        /// </summary>
        public JoinTransicion Join;

        /// <summary>
        /// Label displacement from the middle point; in quadrants 2 and 4 PintarTexto applies it
        /// mirrored.
        /// </summary>
        private System.Windows.Point OffsetTexto = new System.Windows.Point(0, 0);

        public System.Windows.Controls.TextBlock BoxText =
            new System.Windows.Controls.TextBlock();

        public double Alfa
        {
            get { return _alfa; }
            // Clamps to [0, 1] before applying, e.g. 1.5 becomes 1.0 and -0.2 becomes 0.0.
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

        private double _alfa = 1.0;

        /// <summary>
        /// Subclasses can override this to fade extra parts; the default only sets the element's
        /// Opacity.
        /// </summary>
        protected virtual void ApplyAlfaValue()
        {
            this.Opacity = Alfa;
        }

        /// <summary>
        /// Line from the first origin to the first destination; it needs at least one of each, or
        /// the list index throws.
        /// </summary>
        public Recta GetRectaBase()
        {
            Recta t = new Recta(_Origenes[0].punto, _Destinos[0].punto);
            return t;
        }

        public Punto getMiddlePoint()
        {
            // With no join, or a join whose X is NaN, the middle point falls back to the midpoint
            // of the first origin and the first destination.
            if (Join == null || double.IsNaN(Join.Posicion.X))
            {
                Recta t = new Recta(_Origenes[0].punto, _Destinos[0].punto);
                return t.PuntoMedio;
            }
            else
            {
                return Join.Posicion;
            }
        }

        /// <summary>
        /// Only one-to-one transitions are changed. A self-loop gets the factor FACTORCICLOBASE +
        /// Factor*FACTORSTEP, e.g. Factor 2 gives 0.8 + 0.8 = 1.6. Other arrows alternate sides so
        /// that parallel transitions between the same states fan out: with an odd total, Factor
        /// 0,1,2,3,4 gives 0.01, 40, -40, 120, -120; with an even total, 0,1,2,3 gives -40, 40,
        /// -120, 120. A negative Factor leaves a negative remainder in C#, matches neither parity
        /// test and leaves the curvature as it was.
        /// </summary>
        public void setFactorCurvatura(int Factor, int totalCompatibles)
        {
            if (_Origenes.Count == 1 && _Destinos.Count == 1)
            {
                if (_Origenes[0].id == _Destinos[0].id)
                {
                    SetFactorCiclo(FACTORCICLOBASE + Factor * FACTORSTEP);
                }
                else
                {
                    if (totalCompatibles % 2 == 1)
                    {
                        if (Factor == 0)
                            SetCurvatura(0.01); // No usamos cero por restricciones en el codigo
                        else
                        {
                            if (Factor % 2 == 1)
                                SetCurvatura(Factor * CURVATURASTEP);
                            if (Factor % 2 == 0)
                                SetCurvatura(-(Factor - 1) * CURVATURASTEP);
                        }
                    }
                    else
                    {
                        if (Factor % 2 == 1)
                            SetCurvatura(Factor * CURVATURASTEP);
                        if (Factor % 2 == 0)
                            SetCurvatura(-(Factor + 1) * CURVATURASTEP);
                    }
                }
            }
        }

        /// <summary>
        /// The label sits half the curvature off the chord so it follows the bulge of the arc.
        /// Children[0] is the arrow because CrearFlechas adds it before the label in the one-to-one
        /// case.
        /// </summary>
        private void SetCurvatura(double curv)
        {
            OffsetTexto = new System.Windows.Point(0.0, curv / 2);
            PintarTexto();
            FlechaCurva flecha = this.Children[0] as FlechaCurva;
            flecha.Curvatura = curv;
        }

        // base -->0.8
        // factor*step
        private void SetFactorCiclo(double factor)
        {
            // Example: correccion 20, factor 0.8 and a 40-wide label give an offset of (16 + 20,
            // -24), which puts the label beside and above the loop. ActualWidth stays 0 until the
            // label has been laid out.
            OffsetTexto = new System.Windows.Point(correccion * factor + BoxText.ActualWidth / 2,
                (-correccion - 10) * factor);
            PintarTexto();
            FlechaCiclo flecha = this.Children[0] as FlechaCiclo;
            flecha.FactorCiclo = factor;
        }

        /// <summary>
        /// Set-only; recolours every arrow child and the join, but not the label.
        /// </summary>
        public System.Windows.Media.Brush ColorLine
        {
            set
            {
                foreach (System.Windows.UIElement item in this.Children)
                {
                    Flecha flecha = item as Flecha;
                    if (flecha != null)
                    {
                        flecha.SetLineColor(value);
                    }
                }
                if (Join != null)
                {
                    Join.PintaJoin(value);
                }
            }
        }

        /// <summary>
        /// e is the connection id used as the key when the arrows were built; ids that have no
        /// arrow are ignored.
        /// </summary>
        public void setOrigen(System.Guid e, Punto p)
        {
            if (conexionesOrigen.ContainsKey(e))
            {
                Flecha l = conexionesOrigen[e];
                l.SetOrigen(p);
                PintarTexto();
            }
        }

        public void setDestino(System.Guid e, Punto p)
        {
            if (conexionesDestino.ContainsKey(e))
            {
                Flecha l = conexionesDestino[e];
                l.SetDestino(p);                ;
                PintarTexto();
            }
        }

        /// <summary>
        /// When posjoin is given it fixes where the join is placed, instead of deriving the
        /// position from the first origin and destination.
        /// </summary>
        public Transicion(System.Guid _id, Conexion[] StartPoint,
            Conexion[] EndPoint,double _radioNodos, Punto posjoin = null)
        {
            correccion = _radioNodos;
            ID = _id;
            _Origenes.AddRange(StartPoint);
            _Destinos.AddRange(EndPoint);
            CrearFlechas(posjoin);
        }

        private void CrearTexto()
        {
            // Each rebuild of the arrows replaces the old TextBlock with a fresh one, so the label
            // goes back to "(true)" after AddOrigen or AddDestino.
            BoxText = new System.Windows.Controls.TextBlock();
            TransitionText = "(true)";
            // Z-index 2 keeps the label drawn over the arrows.
            System.Windows.Controls.Panel.SetZIndex(BoxText, 2);
            this.Children.Add(BoxText);
            PintarTexto();
        }

        /// <summary>
        /// Uses the sign of origin minus destination: origin (100,100) and destination (50,50) give
        /// (50,50), which is quadrant 4. Any zero difference falls through to 3, and transitions
        /// with a join return 0.
        /// </summary>
        private int CalculaCuadranteTransicion()
        {
            if (_Origenes.Count == 1 && _Destinos.Count == 1)
            {       
                Punto p1 = _Origenes[0].punto;
                Punto p2 = _Destinos[0].punto;
                double x3 = p1.X - p2.X;
                double y3 = p1.Y - p2.Y;
                if (x3 > 0 && y3 > 0)
                    return 4;
                else if (x3 > 0 && y3 < 0)
                    return 1;
                else if (x3 < 0 && y3 < 0)
                    return 2;
                else return 3;
            }
            else return 0;
        }

        public void PintarTexto()
        {
            int cuad = CalculaCuadranteTransicion();
            // For quadrants 2 and 4 the offset is subtracted instead of added, which mirrors the
            // label to the other side of the line; both branches centre the text horizontally by
            // removing half its width.
            if (cuad != 2 && cuad != 4)
            {
                double W = BoxText.ActualWidth;
                Punto p = getMiddlePoint();
                System.Windows.Controls.Canvas.SetLeft(BoxText, p.X + OffsetTexto.X - W / 2);
                System.Windows.Controls.Canvas.SetTop(BoxText, p.Y + OffsetTexto.Y);
            }
            else
            {
                double W = BoxText.ActualWidth;
                Punto p = getMiddlePoint();
                System.Windows.Controls.Canvas.SetLeft(BoxText, p.X - OffsetTexto.X - W / 2);
                System.Windows.Controls.Canvas.SetTop(BoxText, p.Y - OffsetTexto.Y);
            }
        }

        /// <summary>
        /// Each addition rebuilds all arrows and the label from scratch, and the shape switches to
        /// the join form once either list holds more than one entry.
        /// </summary>
        public void AddOrigen(Conexion c)
        {
            _Origenes.Add(c);
            CrearFlechas();
        }

        public void AddDestino(Conexion c)
        {
            _Destinos.Add(c);
            CrearFlechas();
        }

        private void CrearFlechas(Punto posjoin=null)
        {
            // If either list is empty, the children are still cleared and nothing is drawn.
            this.Children.Clear();
            if (_Origenes.Count > 0 && _Destinos.Count > 0)
            {
                conexionesOrigen.Clear();
                if (_Origenes.Count == 1 && _Destinos.Count == 1)
                {
                    Flecha f;
                    if (_Origenes[0].id == _Destinos[0].id)
                    {
                        f = new FlechaCiclo(_Origenes[0].punto, correccion);
                    }
                    else

                    {
                        f = new FlechaCurva(_Origenes[0].punto, _Destinos[0].punto,
                            correccion,true);
                    }
                    conexionesOrigen.Add(_Origenes[0].id, f);
                    conexionesDestino.Add(_Destinos[0].id, f);
                    this.Children.Add(f);
                    CrearTexto();
                }
                else
                {
                    Recta r = new Recta(_Origenes[0].punto, _Destinos[0].punto);
                    // By default the join sits 7.5 up and 7.5 left of the midpoint of the first
                    // origin and the first destination.
                    Punto p = new Punto(r.PuntoMedio.X - 7.5, r.PuntoMedio.Y - 7.5);

                    if (posjoin != null)
                        p = posjoin;
                    
                    Join = crearPoligonoJoin(p);
                    this.Children.Add(Join);
                    conexionesOrigen.Clear();
                    foreach (Conexion c in _Origenes)
                    {
                        // A repeated connection id gets only one arrow.
                        if (!conexionesOrigen.ContainsKey(c.id))
                        {
                            // Origin arrows end at the join and destination arrows start from it;
                            // only the arrows that end at a state receive true as the last
                            // constructor argument.
                            FlechaCurva fc = new FlechaCurva(c.punto, Join.Posicion,
                                correccion,false);
                            conexionesOrigen.Add(c.id, fc);
                            this.Children.Add(fc);
                        }
                    }
                    conexionesDestino.Clear();
                    foreach (Conexion c in _Destinos)
                    {
                        if (!conexionesDestino.ContainsKey(c.id))
                        {
                            FlechaCurva fc = new FlechaCurva(Join.Posicion, c.punto,
                                correccion, true);
                            conexionesDestino.Add(c.id, fc);
                            this.Children.Add(fc);
                        }
                    }
                    CrearTexto();
                }
            }
        }

        private JoinTransicion crearPoligonoJoin(Punto p)
        {
            JoinTransicion cj = JoinTransicion.crearJoin(p);
            // The join's Tag refers back to this transition, and the label is moved 35 units above
            // the join.
            cj.Tag = this;
            OffsetTexto = new System.Windows.Point(0, -35);
            return cj;
        }

        public bool hasOrigen(System.Guid origen)
        {
            // Compares the attached state's ID, not the connection id, by a linear scan.
            foreach (Conexion c in _Origenes)
            {
                if (c.estado.ID == origen)
                    return true;
            }
            return false;
        }

        public bool hasDestino(System.Guid destino)
        {
            foreach (Conexion c in _Destinos)
            {
                if (c.estado.ID == destino)
                    return true;
            }
            return false;
        }


    }
}
