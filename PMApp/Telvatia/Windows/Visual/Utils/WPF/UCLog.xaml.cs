/*
 * Shows application log messages in a list, newest first, by subscribing to a LogApp event and
 * moving each message onto the control's UI thread. Messages at or below the VERBO level become
 * new coloured rows. Higher levels rewrite the top row in place, prefixing it with the stored
 * texts of lower nesting slots kept in ConstanteMensaje. The list is trimmed to maxlines rows.
 */
using Telvatia.Portable.Utils;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace Telvatia.Windows.Visual.Utils.WPF
{
    /// <summary>
    /// Lógica de interacción para UCLog.xaml
    /// </summary>
    public partial class UCLog : UserControl
    {
        #region Members
        /// <summary>
        /// Messages with a level above this do not add rows; they rewrite the newest row instead.
        /// </summary>
        public int VERBO = 5;
        public const int MAXVERBOANIDADO = 5;
        /// <summary>
        /// Subtracted from a level above VERBO to get that message's nesting slot in
        /// ConstanteMensaje.
        /// </summary>
        public int VERBOANIDADO = 100;
        public int maxlines = 1000;
        public string[] ConstanteMensaje = new string[MAXVERBOANIDADO];
        #endregion


        #region Properties
        /// <summary>
        /// Moves the event subscription when the source changes, so the control never listens to
        /// two logs at once; null stops listening.
        /// </summary>
        public Telvatia.Portable.Utils.LogApp LogToTrace
        {
            get
            {
                return _LogToTrace;
            }
            set
            {
                if (_LogToTrace != value)
                {
                    if (_LogToTrace != null)
                        _LogToTrace.OnMensajeAppRecibido -= LogBase_OnMensajeAppRecibido;
                    _LogToTrace = value;
                    if (_LogToTrace != null)
                        _LogToTrace.OnMensajeAppRecibido += LogBase_OnMensajeAppRecibido;

                }
            }
        }

        Telvatia.Portable.Utils.LogApp _LogToTrace = null;

        //Properties

        public string Header
        {
            set { lbHeader.Content = value; }
            get { return lbHeader.Content.ToString(); }

        }


        #endregion
        #region Constructor
        public UCLog()
        {
            InitializeComponent();
            // Subscribes to LogApp.LogBase by default; set LogToTrace to another source or to null
            // to change that.
            LogToTrace = LogApp.LogBase;
            // Listens only while the control is loaded, so a closed window is not kept alive by the log.
            Loaded += (s, e) =>
            {
                if (_LogToTrace != null)
                {
                    _LogToTrace.OnMensajeAppRecibido -= LogBase_OnMensajeAppRecibido;
                    _LogToTrace.OnMensajeAppRecibido += LogBase_OnMensajeAppRecibido;
                }
            };
            Unloaded += (s, e) =>
            {
                if (_LogToTrace != null)
                    _LogToTrace.OnMensajeAppRecibido -= LogBase_OnMensajeAppRecibido;
            };
        }
        #endregion

        #region Methods
        #endregion
        #region Internal
        void LogBase_OnMensajeAppRecibido(int Nivel, string Mensaje)
        {
            // BeginInvoke queues the update without blocking, so the code that raises the log
            // event does not wait for the UI.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (Nivel <= VERBO)
                {
                    // Levels from 0 to VERBO are black, -1 to -10 are orange, and anything below
                    // -10 is red and bold.
                    if (Nivel >= 0)
                        log.Items.Insert(0, new Mensaje(Mensaje));
                    else if (Nivel >= -10)
                        log.Items.Insert(0, new Mensaje(Mensaje, Colors.Orange, false));
                    else
                        log.Items.Insert(0, new Mensaje(Mensaje, Colors.Red, true));
                }
                else
                {
                    // Clamps the slot to between 0 and 5. With VERBOANIDADO at 100, level 102
                    // gives slot 2, stores the text there, and the loop builds "slot 1 --> slot 0
                    // --> text". A slot of 5 is not stored, but all five slots still prefix the
                    // text.
                    int idxMensaje = Math.Max(Math.Min(Nivel - VERBOANIDADO, MAXVERBOANIDADO), 0);
                    if (idxMensaje < MAXVERBOANIDADO)
                        ConstanteMensaje[idxMensaje] = Mensaje;
                    for (int i = 0; i < idxMensaje; i++)
                        Mensaje = ConstanteMensaje[i] + " --> " + Mensaje;

                    // Only the newest row is rewritten; when the list is empty, the nested message
                    // is dropped.
                    var m = log.Items.Count > 0 ? log.Items[0] as Mensaje : null;
                    if (m != null)
                        m.texto = Mensaje;
                }
                //Borro lo que es muy antiguo	
                if (log.Items.Count > maxlines)
                {
                    // At most one row is added per message, so removing the single row past
                    // maxlines keeps the list at maxlines rows.
                    log.Items.RemoveAt(maxlines);
                }
                //Deselecciono la lista para que no haga scroll.
                log.SelectedIndex = -1;

            }));
        }
        #endregion
        /// <summary>
        /// A Label used as a list row; texto, color and grosor read and write Content, Foreground
        /// and FontWeight.
        /// </summary>
        public class Mensaje : Label
        {
            public string texto { get { return Content.ToString(); } set { Content = value; } }
            public Brush color { get { return Foreground; } set { Foreground = value; } }
            public FontWeight grosor { get { return FontWeight; } set { FontWeight = value; } }

            public Mensaje()
            {
                color = new SolidColorBrush(Colors.Black);
                grosor = FontWeights.Normal;
            }
            public Mensaje(string txt) : this()
            {
                texto = txt;
            }
            /// <summary>
            /// Unlike the text-only constructor, this constructor and the next one do not chain to
            /// the default constructor, so colour and weight come only from their arguments.
            /// </summary>
            public Mensaje(String txt, Color colorTexto, FontWeight grosorTexto)
            {
                texto = txt;
                color = new SolidColorBrush(colorTexto);
                grosor = grosorTexto;
            }
            public Mensaje(String txt, Color colorTexto, bool Bold = true)
            {
                texto = txt;
                color = new SolidColorBrush(colorTexto);
                if (Bold)
                    grosor = FontWeights.Bold;
                else
                    grosor = FontWeights.Normal;
            }


        }
    }
}
