/*
 * Entry points for showing a pop-up for a state or a transition at a point; neither has any effect
 * when called.
 */
namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public static class ContextoPopUp
    {
        public static void ShowEstadoPopUp(PMCode.view.tpa.TPAViewerEngine tve, VisualElements.Estado e, System.Windows.Point p)
        {
        }

        public static void ShowTransicionPopUp(PMCode.view.tpa.TPAViewerEngine tve, VisualElements.Transicion t, System.Windows.Point p)
        {
        }
    }
}
