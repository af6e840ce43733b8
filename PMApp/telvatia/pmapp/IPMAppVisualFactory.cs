/*
 * Marks a visual service that supplies event logs; the layouts place it among the log factories.
 */
namespace telvatia.pmapp
{

    public interface IPMAppVisualFactory : IVisual
    {
    }
}
