/*
 * Holds a mean, a spread and a maximum deviation that RNG.Gausiano(DNormal) uses to draw a clamped
 * normal sample.
 */
namespace Telvatia.Portable.Utils.Math
{
    using System;
    using Telvatia.Utils;

    public class DNormal
    {
        public Double Media;
        public Double Varianza;
        public Double MaxVarianza;

        public DNormal(Double m, Double v, Double mv)
        {
            Media = m;
            Varianza = v;
            MaxVarianza = mv;
        }
    }
}
