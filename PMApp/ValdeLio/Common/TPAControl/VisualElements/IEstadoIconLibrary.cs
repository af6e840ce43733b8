/*
 * Contract that maps a TPATemplate.Node to the image source shown for it.
 */
using PMCode.models.tpa;
using System.Windows.Media;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    public interface IEstadoIconLibrary
    {
        ImageSource getIconFromNode(TPATemplate.Node nod);
    }
}
