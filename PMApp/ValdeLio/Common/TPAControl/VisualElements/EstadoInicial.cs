/*
 * Marks a start state by giving the base state's ring a green fill once the base constructor has
 * built the shapes.
 */
using System;
using System.Windows.Media;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Se diferencia de los otros por el color de el primer circulo
    /// </summary>
    public class EstadoInicial : Estado
    {
        public EstadoInicial(Guid _id): base(_id)
        {
            this.ColorNodo = new SolidColorBrush(Colors.Green);
        }
    }
}
