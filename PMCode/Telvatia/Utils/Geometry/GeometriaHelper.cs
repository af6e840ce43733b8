/*
 * Static, stateless helpers for plane geometry: right-triangle sides and angle via Pythagoras and
 * arcsine, point distance, quadratic Bezier points and approximate length, and an even-odd
 * point-in-polygon test; Recta builds on the triangle and distance methods.
 */
using System;

namespace Telvatia.Utils.Geometry
{
    public class GeometriaHelper
    {

        public static double CalculaHipotenusa(double cateto1, double cateto2)
        {
            return Math.Sqrt(Math.Pow(cateto1, 2) + Math.Pow(cateto2, 2));
        }

        public static double CalculaCateto(double cateto, double hipotenusa)
        {
            return Math.Sqrt(Math.Pow(hipotenusa, 2) - Math.Pow(cateto, 2));
        }

        public static double CalculaAnguloRectanguloRadianes(double cateto, double hipotenusa)
        {
            // A ratio outside [-1, 1], or 0/0, gives NaN.
            return Math.Asin(cateto / hipotenusa);
        }

        public static double CalculaDistanciaentrePuntos(Punto p0, Punto p1)
        {
            return Math.Sqrt(Math.Pow(p1.X - p0.X, 2) + Math.Pow(p1.Y - p0.Y, 2));
        }

        public static double CalculaLongitudBezier(Punto p0, Punto p1, Punto p2)
        {
            // Mean of the chord and the control-polygon length, which bound the arc from below and
            // above; (0,0), (1,1), (2,0) gives (2 + 2.828) / 2 ≈ 2.414.
            double cuerda = CalculaDistanciaentrePuntos(p0, p2);
            double cont = CalculaDistanciaentrePuntos(p0, p1) + CalculaDistanciaentrePuntos(p1, p2);
            return (cuerda + cont) / 2.0;
        }

        /// <summary>
        /// Source and detail in <a href="http://geomalgorithms.com/a03-_inclusion.html">C++ algorithm</a>.
        /// </summary>
        public static bool IsInPolygon(Punto p, params Punto[] poly)
        {
            Punto p1, p2;

            bool inside = false;

            if (poly.Length < 3)
            {
                return inside;
            }

            // Starting at the last vertex makes the first edge the closing one, from last vertex
            // to first.
            var oldPoint = new Punto(poly[poly.Length - 1].X, poly[poly.Length - 1].Y);

            for (int i = 0; i < poly.Length; i++)
            {
                var newPoint = new Punto(poly[i].X, poly[i].Y);

                if (newPoint.X > oldPoint.X)
                {
                    p1 = oldPoint;
                    p2 = newPoint;
                }
                else
                {
                    p1 = newPoint;
                    p2 = oldPoint;
                }

                // True only when the edge's X range straddles p.X, half-open so vertical edges
                // never count, and the cross-product comparison puts p on one side of the edge;
                // each such crossing flips the result.
                if ((newPoint.X < p.X) == (p.X <= oldPoint.X)
                    && (p.Y - p1.Y) * (p2.X - p1.X)
                     < (p2.Y - p1.Y) * (p.X - p1.X))
                {
                    inside = !inside;
                }

                oldPoint = newPoint;
            }

            return inside;
        }

        public static Punto CalculaBezierposition(double t, Punto P0, Punto P1, Punto P2)
        {
            Punto Pos = new Punto();
            // Quadratic Bezier; t = 0.5 on (0,0), (1,1), (2,0) gives (1, 0.5); t is not clamped to
            // [0, 1].
            Pos.X = Math.Pow(1 - t, 2) * P0.X + 2 * ((1 - t) * t * P1.X) + Math.Pow(t, 2) * P2.X;
            Pos.Y = Math.Pow(1 - t, 2) * P0.Y + 2 * (1 - t) * t * P1.Y + Math.Pow(t, 2) * P2.Y;
            return Pos;
        }

    }
}
