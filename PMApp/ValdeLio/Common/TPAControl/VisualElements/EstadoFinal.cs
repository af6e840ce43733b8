/*
 * Marks a final state by giving the base state's ring a red fill right after the base constructor
 * has built the shapes.
 */
using System;
using System.Windows.Media;

namespace ValdeLio.Common.TPAControl.VisualElements
{
    /// <summary>
    /// Estado final se diferencia a los demas en el color de el relleno del primer circulo
    /// </summary>
    public class EstadoFinal : Estado
    {
        public EstadoFinal(Guid _id): base(_id)
        {
            this.ColorNodo = new SolidColorBrush(Colors.Red);
        }

    }
}
