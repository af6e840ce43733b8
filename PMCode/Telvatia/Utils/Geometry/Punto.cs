/*
 * Mutable point with public double X and Y fields; the parameterless constructor leaves both zero.
 */
using System;

namespace Telvatia.Utils.Geometry
{
    [Serializable]
    public class Punto
    {
        public Punto()
        {
        }

        public Punto(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X;
        public double Y;
    }
}
