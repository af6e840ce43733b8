/*
 * Keeps transitions attached to a state while it is dragged: for every transition listed under the
 * state in either dictionary, the matching arrow end moves to the state's new centre.
 */
using Telvatia.Utils.Geometry;

namespace ValdeLio.Common.TPAControl.MouseContexts
{
    public static class ContextoMovimentoEstado
    {
        public static void IniciaMovimiento(VisualElements.Estado e)
        {
        }

        public static void MueveTransicionesEstado(VisualElements.Estado item,
            double newTop, double newLeft,
            System.Collections.Generic.Dictionary<VisualElements.Estado, System.Collections.Generic.List<VisualElements.Transicion>> transicionesDestino,
            System.Collections.Generic.Dictionary<VisualElements.Estado, System.Collections.Generic.List<VisualElements.Transicion>> transicionesOrigen)
        {
            if (transicionesDestino.ContainsKey(item))
            { 
                foreach (VisualElements.Transicion t in transicionesDestino[item])
                {
                    // Centre from the new top-left corner, e.g. left 100, top 50 and a 40 by 40
                    // state give (120, 70). A state missing from a dictionary is skipped.
                    double x = newLeft + item.Width / 2;
                    double y = newTop + item.Height / 2;
                    t.setDestino(item.ID,new Punto(x, y));
                }
            }
            if (transicionesOrigen.ContainsKey(item))
            {
                foreach (VisualElements.Transicion t in transicionesOrigen[item])
                {
                    double x = newLeft + item.Width / 2;
                    double y = newTop + item.Height / 2;
                    t.setOrigen(item.ID, new Punto(x, y));
                }
            }
        }
    }
}
