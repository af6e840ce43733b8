/*
 * A visual service that renders or enhances the models shown; the layouts place it among the
 * enhancement (or statistics) panels.
 */
namespace telvatia.pmapp
{

    public interface IPMAppRender : IVisual
    {
    }
}
