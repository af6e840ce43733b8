/*
 * MouseContext subscribes an element's mouse events to virtual hooks. A left press with ClickCount
 * above one goes to the double-click hook and any other press to the single-press hook, while
 * moves reach the captured-move hook only while ep is set. MouseMoveElement uses this to drag
 * elements on a Canvas: a press records the pointer and captures the mouse, each move adds the
 * pointer's change to Canvas.Top and Canvas.Left, and release clears the state. All elements
 * sharing one context also share ep and the stored pointer.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace ValdeLio.Common.Mouse
{
    public class MouseContext
    {
        /// <summary>
        /// Calling this twice for the same element subscribes the handlers twice, so each event is
        /// then handled twice.
        /// </summary>
        public virtual void AsignaElemento(UIElement e, bool button = true, bool move = true, bool enter = true) {
            if (button) {
                e.MouseRightButtonDown += Handle_RightMouseDown;
                e.MouseLeftButtonDown += Handle_MouseDown;
                e.MouseLeftButtonUp += Handle_MouseUp;
            }
            if (move) {
                e.MouseMove += Handle_MouseMove;
            }
            if (enter) {
                e.MouseEnter += Handle_MouseEnter;
                e.MouseLeave += Handle_MouseLeave;
            }
        }

        /// <summary>
        /// Removes every handler whatever flags were used when assigning; removing a handler that
        /// was never added does nothing.
        /// </summary>
        public virtual void LiberaElemento(UIElement e) {
            e.MouseRightButtonDown -= Handle_RightMouseDown;
            e.MouseLeftButtonDown -= Handle_MouseDown;
            e.MouseMove -= Handle_MouseMove;
            e.MouseLeftButtonUp -= Handle_MouseUp;
            e.MouseEnter -= Handle_MouseEnter;
            e.MouseLeave -= Handle_MouseLeave;
        }

        /// <summary>
        /// Set by MouseMoveElement between press and release; Handle_MouseMove forwards moves only
        /// while it is true.
        /// </summary>
        protected bool ep;

        public virtual void Handle_RightMouseDown(object sender, MouseButtonEventArgs args) { }

        public virtual void Handle_MouseDown(object sender, MouseButtonEventArgs args) {
            if (args.ClickCount>1) {
                Handle_MouseDoubleClick(sender, args);
            } else {
                Handle_MouseSingleDown(sender, args);
            }
        }
        public virtual void Handle_MouseSingleDown(object sender, MouseButtonEventArgs args) { }
        public virtual void Handle_MouseDoubleClick(object sender, MouseButtonEventArgs args) {    }
        public virtual void Handle_MouseMove(object sender, MouseEventArgs args) {
            if (ep) { Handle_CapturedMouseMove(sender, args); }
        }
        public virtual void Handle_CapturedMouseMove(object sender, MouseEventArgs args) { }
        public virtual void Handle_MouseUp(object sender, MouseButtonEventArgs args) { }
        public virtual void Handle_MouseEnter(object sender, MouseEventArgs e) { }
        public virtual void Handle_MouseLeave(object sender, MouseEventArgs e) { }
    }

    public class MouseMoveElement: MouseContext
    {
        protected double gOy, gOx;

        public MouseMoveElement() { }
        public MouseMoveElement(UIElement e) {
            AsignaElemento(e);
        }

        public override void Handle_MouseSingleDown(object sender, MouseButtonEventArgs args) {
            UIElement grid = sender as UIElement;           
            // GetPosition(null) measures in one fixed frame that does not move with the element,
            // so the changes stay valid while it is dragged.
            gOy = args.GetPosition(null).Y;
            gOx = args.GetPosition(null).X;
            ep = true;
            grid.CaptureMouse();
        }
        public override void Handle_CapturedMouseMove(object sender, MouseEventArgs args) {
            UIElement grid = sender as UIElement;
            double dify = args.GetPosition(null).Y - gOy;
            double difx = args.GetPosition(null).X - gOx;

            // The element needs numeric Canvas.Top and Canvas.Left, because their unset value is
            // NaN. Example: with the pointer stored at x 100 and now at 110 and Left at 50, Left
            // becomes 60 and 110 is stored, so the next move adds only the new change.
            double top = dify + (double)grid.GetValue(Canvas.TopProperty);
            double left = difx + (double)grid.GetValue(Canvas.LeftProperty);

            gOy = args.GetPosition(null).Y;
            gOx = args.GetPosition(null).X;
            grid.SetValue(Canvas.TopProperty, top);
            grid.SetValue(Canvas.LeftProperty, left);
        }
        public override void Handle_MouseUp(object sender, MouseButtonEventArgs args) {
            UIElement grid = sender as UIElement;
            ep = false;
            grid.ReleaseMouseCapture();
            gOy = -1;
            gOx = -1;
        }
    }
}
