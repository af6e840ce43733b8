/*
 * A Label that shows one traced message: its TimeMsg text in a foreground colour chosen by event
 * type. Text and TextColor wrap Content and Foreground so that subclasses can update the line.
 */
using System.Diagnostics;
using System.Windows.Controls;
using System.Windows.Media;
using Telvatia.Utils;

namespace PMCode.utils.logwiew {
    internal class MessageLabel: Label {
        public string Text {
            get {
                // Appending an empty string turns a null Content into an empty string.
                return Content + "";
            }
            set {
                Content = value;
            }
        }
        public Brush TextColor {
            get {
                return base.Foreground;
            }
            set {
                Foreground = value;
            }
        }

        public MessageLabel(TraceTaskMessage msg) {
            AddMessage(msg);
        }


        public void AddMessage(TraceTaskMessage msg) {
            Text = msg.TimeMsg;
            TextColor = ColorbyEventType(msg.eventtype);
        }

        /// <summary>
        /// Error and Critical are red, Warning yellow and Stop green; all other types, Start and
        /// Information included, are black.
        /// </summary>
        protected Brush ColorbyEventType(TraceEventType evt) {
            switch (evt) {
                case TraceEventType.Error:
                case TraceEventType.Critical:
                    return new SolidColorBrush(Colors.Red);
                case TraceEventType.Warning:
                    return new SolidColorBrush(Colors.Yellow);
                case TraceEventType.Stop:
                    return new SolidColorBrush(Colors.Green);
            }
            return new SolidColorBrush(Colors.Black);
        }
    }
}
