/*
 * Ordering choices for traces: none, alphabetical or numeric.
 */
namespace telvatia.pmapp.visual.panels
{
    public enum TracesOrderMethod
    {
        None,
        Alphabetically,
        Numerically
    }
}
