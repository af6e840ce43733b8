/*
 * A line segment between two points, with helpers that shorten it at either end, give its length,
 * midpoint and equation forms, and build perpendicular and parallel segments. Ecuacion yields
 * coefficients from the direction (dx, dy); Pendiente divides them into a slope, and
 * getPuntodeRecta evaluates y = m·x + c. RectaPerpendicular chains Pendiente, getPuntodeRecta and
 * AcortarRecta to get a segment of length |dist|.
 */
using System;

namespace Telvatia.Utils.Geometry
{
    public class Recta
    {
        public Punto Origen;
        public Punto Destino;

        public Recta(Punto _o, Punto _d)
        {
            Origen = _o;
            Destino = _d;
        }

        /// <summary>
        /// Dado un Origen(P0) y un Destino(P1), 'acorta' la recta
        /// devolviendo una nueva con punto origen P0-corrOrigen y destino P1-corrDesino
        /// La longitud de la recta devuelta sera la recta original menos la suma de 
        /// los parámetros de correción.
        /// </summary>
        /// <param name="_corrOrigen">Punto donde corta la recta devuelta</param>
        /// <param name="_corrDestino">Punto donde corta la recta devuelta</param>
        public Recta AcortarRecta(double _corrOrigen, double _corrDestino)
        {
            Recta res = new Recta(new Punto(Origen.X, Origen.Y), new Punto(Destino.X, Destino.Y));
            double cateto1 = Math.Abs(Origen.X - Destino.X);
            double cateto2 = Math.Abs(Origen.Y - Destino.Y);
            double hipotenusa = GeometriaHelper.CalculaHipotenusa(cateto1, cateto2);
            // Both corrections move along the segment's direction: angulo = asin(dx/h), so its
            // sine is dx/h and its cosine dy/h. For (0,0) to (3,4), sin = 0.6 and cos = 0.8, and
            // the second branch with _corrDestino = 1 moves the end to (2.4, 3.2). Coincident
            // endpoints give 0/0 and NaN coordinates.
            double angulo = GeometriaHelper.CalculaAnguloRectanguloRadianes(cateto1, hipotenusa);

            //calculamos los parámetros del origen y destino que coinciden con el el resultado
            if (((Origen.X >= res.Destino.X) && (Origen.Y >= Destino.Y)))
            {
                // The origin is at or past the end on both axes, so the origin steps by −sin, −cos
                // toward the end and the end steps back by +sin, +cos; the other branches flip
                // these signs per quadrant in the same way.
                res.Origen.X = res.Origen.X - Math.Sin(angulo) * _corrOrigen;
                res.Origen.Y = res.Origen.Y - Math.Cos(angulo) * _corrOrigen;
                res.Destino.X = res.Destino.X + Math.Sin(angulo) * _corrDestino;
                res.Destino.Y = res.Destino.Y + Math.Cos(angulo) * _corrDestino;

                return res;
            }
            //X origen debajo de x destino e y origen debajo de y destino
            else if (((Origen.X <= Destino.X) && (Origen.Y <= Destino.Y)))
            {
                res.Origen.X = res.Origen.X + Math.Sin(angulo) * _corrOrigen;
                res.Origen.Y = res.Origen.Y + Math.Cos(angulo) * _corrOrigen;
                res.Destino.X = res.Destino.X - Math.Sin(angulo) * _corrDestino;
                res.Destino.Y = res.Destino.Y - Math.Cos(angulo) * _corrDestino;

                return res;
            }
            //X origen encima de x destino e y origen debajo de y destino
            else if (((Origen.X >= Destino.X) && (Origen.Y <= Destino.Y)))
            {
                res.Origen.X = res.Origen.X - Math.Sin(angulo) * _corrOrigen;
                res.Origen.Y = res.Origen.Y + Math.Cos(angulo) * _corrOrigen;
                res.Destino.X = res.Destino.X + Math.Sin(angulo) * _corrDestino;
                res.Destino.Y = res.Destino.Y - Math.Cos(angulo) * _corrDestino;

                return res;
            }
            //X origen debajo de x destino e y origen encima de y destino
            else if (((Origen.X <= Destino.X) && (Origen.Y >= Destino.Y)))
            {
                res.Origen.X = res.Origen.X + Math.Sin(angulo) * _corrOrigen;
                res.Origen.Y = res.Origen.Y - Math.Cos(angulo) * _corrOrigen;
                res.Destino.X = res.Destino.X - Math.Sin(angulo) * _corrDestino;
                res.Destino.Y = res.Destino.Y + Math.Cos(angulo) * _corrDestino;

                return res;
            }
            else return res;
        }

        public double Longitud
        { get { return GeometriaHelper.CalculaDistanciaentrePuntos(Origen, Destino); } }

        public Punto PuntoMedio
        { get { return new Punto((this.Origen.X + this.Destino.X) / 2, (this.Origen.Y + this.Destino.Y) / 2); } }

        /// <summary>
        /// Dada la ecuación pendiente de la recta y una coordenada X
        /// nos devuelve el punto en la recta
        /// </summary>
        /// <param name="x"> Coordenada X de la cual obtener la Y </param>
        /// <param name="e"> Pendiente y Constante de la recta </param>
        public static Punto getPuntodeRecta(double x, Recta.EcuacionPendiente e)
        {
            return new Punto(x, e.Pendiente * x + e.Constante);
        }

        /// <summary>
        /// Devuelve una recta perpendicular a la actual por el  <paramref name="punto"/>, con dirección a el en el sentido de las x. 
        /// La dirección los modifica el valor de la <paramref name="dist"/>
        /// Usar AcortarRecta para acortar el resultado
        /// </summary>
        /// <param name="punto">Punto donde se inicicia la recta</param>
        /// <param name="dist">Distancia hacia arriba para positivo, hacia abajo para negativos</param>
        public Recta RectaPerpendicular(Punto punto, double dist)
        {
            //averiguamos los pármetros de la recta perpendicular
            Recta.EcuacionPendiente perpendicular = this.Pendiente;
            // The negative reciprocal gives the perpendicular slope; a slope of 0 becomes negative
            // infinity under double division.
            perpendicular.Pendiente = -1 / perpendicular.Pendiente;
            // Recomputes the intercept so the perpendicular passes through punto, replacing the
            // one copied from Pendiente.
            perpendicular.Constante = punto.Y - perpendicular.Pendiente * punto.X;

            //creamos la recta dist de altura
            Recta res = new Recta(punto, getPuntodeRecta(punto.X + dist, perpendicular));
            if (dist > 0)
            {
                // The temporary end sits at X offset dist, so its length exceeds |dist|; trimming
                // the end by the excess leaves length dist. For example, slope 1, punto (0,0) and
                // dist 2 give end (2,-2), length 2.83, trimmed by 0.83.
                res = res.AcortarRecta(0, res.Longitud - dist);
            }
            else
            {
                // For negative dist the target length is -dist, hence the added dist.
                res = res.AcortarRecta(0, res.Longitud + dist);
            }
            return res;
        }

        public Recta RectaParalela(double distancia)
        {
            Recta.EcuacionPendiente EP = this.Pendiente;
            // Adding to the intercept shifts the line along Y by distancia, not by a perpendicular
            // distance.
            EP.Constante += distancia;
            // The result spans x = 0 to x = 200 regardless of this segment's own endpoints.
            Recta res = new Recta(getPuntodeRecta(0, EP), getPuntodeRecta(200, EP));
            return res;
        }

        /// <summary>
        /// Devuelve la ecuación pendiente de la recta pendiente
        /// </summary>
        public Recta.EcuacionPendiente Pendiente
        {
            get
            {
                Recta.EcuacionPrincipal ep = this.Ecuacion;
                // Slope dy/dx from the Ecuacion coefficients, e.g. (0,0) to (2,4) gives 2; a
                // vertical segment divides by zero and gives an infinite or NaN slope.
                return new Recta.EcuacionPendiente() { Pendiente = ep.CoeficienteX / ep.CoeficienteY, Constante = -ep.Constante / ep.CoeficienteY };
            }
        }

        /// <summary>
        /// Devuelve la ecuación principal de la recta
        /// </summary>
        public Recta.EcuacionPrincipal Ecuacion
        {
            get
            {
                double SeX = Destino.X - Origen.X;
                double SeY = Destino.Y - Origen.Y;

                // Every point (x, y) on the line satisfies CoeficienteX·x − CoeficienteY·y =
                // Constante, checked here at Origen and equally true at Destino.
                return new Recta.EcuacionPrincipal() { CoeficienteY = SeX, CoeficienteX = SeY, Constante = (SeY * Origen.X) - (SeX * Origen.Y) };
            }
        }

        public struct EcuacionPendiente
        {
            public double Pendiente, Constante;
        }

        public struct EcuacionPrincipal
        {
            public double CoeficienteY, CoeficienteX, Constante;
        }
    }
}
