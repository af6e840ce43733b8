/*
 * Contract for anything that exposes a WPF UIElement to display.
 */
using System.Windows;

namespace telvatia.pmapp
{

    public interface IVisual
    {
        UIElement getVisual();
    }
}
