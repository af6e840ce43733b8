/*
 * A visual service that filters logs; the filter graph runs it like any other IPMAppFilter.
 */
namespace telvatia.pmapp
{

    public interface IPMAppVisualFilter : IPMAppFilter, IVisual
    {
    }
}
