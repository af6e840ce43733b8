/*
 * Adds a dotted flag to the base state. When the flag is set as the constructor body runs, the
 * ring outline gets rounded dashes instead of a solid line.
 */
using System;
using System.Windows.Media;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Estado Penultimo usado cuando se esta creado la on_exit del estado dialog, al añadir la transicion cn el estado final los estados Penultimo se transaforman en Estados finales.
    /// </summary>
    public class EstadoPenultimo : Estado
    {
        /// <summary>
        /// Si esta dotted
        /// </summary>
        public bool dotted = false;
        /// <summary>
        ///  constructor
        /// </summary>
        /// <param name="_id">Referencia a la composicion</param>
        public EstadoPenultimo(Guid _id):base(_id)
        {
            if (dotted)
            {
                // Dash and gap lengths are multiples of the stroke thickness. At the thickness of
                // 2 set by the base constructor, each dash and gap is 8 units long.
                this.nodo.StrokeDashArray = new DoubleCollection() { 4, 4 };
                this.nodo.StrokeDashCap = PenLineCap.Round;
            }
        }
    }
}
