/*
 * A panel that collects the visual enhancements (renders) as tabs.
 */
namespace telvatia.pmapp.visual.common.timelineview
{
    public interface IVisualEnhancementCollectionView : IVisual
    {
    }
}
