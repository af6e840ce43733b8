/*
 * Delegate signature for handlers receiving the PMTabItem to close.
 */
namespace telvatia.pmapp.visual.panels
{
    public delegate void ClosePMTabItemEventHandler(PMTabItem item);
}
