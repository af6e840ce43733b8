/*
 * Contract for a loading panel that can be switched on and off.
 */
namespace telvatia.pmapp.visual.common.LoadingControl
{
    public interface ILoadingPanel
    {
        void Enable();
        void Disable();
    }
}
