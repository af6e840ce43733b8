/*
 * Marks a render that shows statistics; the layout places it in the statistics panel.
 */
namespace telvatia.pmapp.core.pmlog.services.renders
{
    public interface IPMAppStatistics : IPMAppRender
    {
    }
}
