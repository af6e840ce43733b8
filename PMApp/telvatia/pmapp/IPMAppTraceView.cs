/*
 * A visual service that lists the traces of a model; the layouts place it in the traces panel.
 */
namespace telvatia.pmapp
{

    public interface IPMAppTraceView : IVisual
    {
    }
}
