/*
 * Highlights and unhighlights diagram elements by forwarding to ElementoTPA's Selecciona and
 * Deselecciona; anything that is not an ElementoTPA, including null, is ignored.
 */
namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public static class ContextoSeleccion
    {
        public static void SeleccionaElemento(System.Windows.UIElement item)
        {
            VisualElements.ElementoTPA t = item as VisualElements.ElementoTPA;
            if (t != null)
            {
                t.Selecciona();
            }
        }

        public static void DeSeleccionaElemento(System.Windows.UIElement item)
        {
            VisualElements.ElementoTPA t = item as VisualElements.ElementoTPA;
            if (t != null)
            {
                t.Deselecciona();
            }
        }

    }
}
