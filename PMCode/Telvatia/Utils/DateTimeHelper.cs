/*
 * Time-interval helpers built around IntervaloTiempo, a start/end pair: overlap tests, union of
 * overlapping intervals, intersection, overlap share, seconds-of-day conversion and lenient date
 * parsing. The four-value overlap tests and the two-interval intersection call themselves with
 * swapped arguments, so the interval that starts first is always handled as the first one.
 * Intervals that only touch at an endpoint count as overlapping.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

namespace Telvatia.Utils
{
    public class DateTimeHelper
    {
        public class IntervaloTiempo
        {
            public double getTotalSeconds()
            {
                return getTimespan().TotalSeconds;
            }

            public TimeSpan getTimespan()
            {
                return Fin - Inicio;
            }

            public DateTime Inicio = DateTime.MinValue;
            public DateTime Fin = DateTime.MinValue;

            public IntervaloTiempo(DateTime _inicio, DateTime _fin)
            {
                Inicio = _inicio;
                Fin = _fin;
            }
        }

        /// <summary>
        /// With no dates Min returns DateTime.MaxValue, just as Max returns DateTime.MinValue.
        /// </summary>
        public static DateTime Min(params DateTime[] fechas)
        {
            DateTime min = DateTime.MaxValue;

            foreach(DateTime d in fechas)
            {
                if(d<min)
                {
                    min = d;
                }
            }

            return min;
        }

        public static DateTime Max(params DateTime[] fechas)
        {
            DateTime max = DateTime.MinValue;

            foreach (DateTime d in fechas)
            {
                if (d > max)
                {
                    max = d;
                }
            }

            return max;
        }

        public static bool IntersectaIntervalo(IntervaloTiempo it0, List<IntervaloTiempo> it1)
        {
            foreach(IntervaloTiempo it in it1)
            {
                if (IntersectaIntervalo(it0.Inicio, it0.Fin, it.Inicio, it.Fin)) return true;
            }

            return false;
        }

        public static bool IntersectaIntervalo(IntervaloTiempo it0,IntervaloTiempo it1)
        {
            return IntersectaIntervalo(it0.Inicio, it0.Fin, it1.Inicio, it1.Fin);
        }

        public static bool IntersectaIntervalo(TimeSpan ini0, TimeSpan fin0, TimeSpan ini1, TimeSpan fin1)
        {
            // Once ini0 <= ini1, the intervals meet exactly when the earlier one ends at or after
            // the later one starts; e.g. 1–3 and 3–5 intersect. Neither interval is checked for
            // Fin >= Inicio.
            if (ini0 > ini1) return IntersectaIntervalo(ini1, fin1, ini0, fin0);
            else
                if (fin0 >= ini1) return true;
            return false;
        }

        public static bool IntersectaIntervalo(DateTime ini0, DateTime fin0, DateTime ini1, DateTime fin1)
        {
            if (ini0 > ini1) return IntersectaIntervalo(ini1, fin1, ini0, fin0);
            else
                if (fin0 >= ini1) return true;
            return false;
        }

        /// <summary>
        /// Merges overlapping or touching intervals; e.g. [1,2],[5,6],[2,5] first keeps [1,2] and
        /// [5,6], then [2,5] absorbs [1,2] into [1,5], which absorbs [5,6] into a single [1,6]. The
        /// result is unsorted; an empty input gives an empty list.
        /// </summary>
        public static List<IntervaloTiempo> CalculaIntervalosUnion(List<IntervaloTiempo> its)
        {
            List<IntervaloTiempo> res = new List<IntervaloTiempo>();

            if (its.Count > 0)
            {
                res.Add(its[0]);

                for(int i=1;i<its.Count;i++)
                {
                    IntervaloTiempo itnew = its[i];

                    for(int j=0;j<res.Count;j++)
                    {
                        if(IntersectaIntervalo(itnew,res[j]))
                        {
                            // The merged interval spans the lower start and the higher end,
                            // rebuilt from ticks with Local kind whatever the inputs' kind.
                            itnew = new IntervaloTiempo(new DateTime(Math.Min(itnew.Inicio.Ticks, res[j].Inicio.Ticks),DateTimeKind.Local),new DateTime(Math.Max(itnew.Fin.Ticks, res[j].Fin.Ticks), DateTimeKind.Local));
                            res.RemoveAt(j);
                            // The scan restarts at 0, because the widened interval may now touch
                            // entries already passed.
                            j = -1;
                        }
                    }

                    res.Add(itnew);
                }
            }



            return res;
        }

        public static List<IntervaloTiempo> CalculaIntervaloInterseccion(IntervaloTiempo it0, List<IntervaloTiempo> it1)
        {
            List<IntervaloTiempo> res = new List<IntervaloTiempo>();

            foreach (IntervaloTiempo it in it1)
            {
                IntervaloTiempo itres = CalculaIntervaloInterseccion(it0, it);

                if (IntervaloValido(itres))
                {
                    res.Add(itres);
                }
            }

            return res;
        }

        /// <summary>
        /// Returns null when either interval is invalid or they are disjoint. When it1 lies inside
        /// it0, the same it1 instance is returned rather than a copy. For example, [1,5] and [3,8]
        /// give a new [3,5], and [1,3] and [3,5] give the zero-length [3,3].
        /// </summary>
        public static IntervaloTiempo CalculaIntervaloInterseccion(IntervaloTiempo it0,IntervaloTiempo it1)
        {
            if (IntervaloValido(it0) && IntervaloValido(it1))
            {
                if (it0.Inicio > it1.Inicio) return CalculaIntervaloInterseccion(it1, it0);

                if (it0.Fin < it1.Inicio) return null;

                if (it0.Fin > it1.Fin) return it1;

                if (it0.Fin < it1.Fin) return new IntervaloTiempo(it1.Inicio, it0.Fin);

                // Reached only when both ends are equal, with it0 starting no later, so it1 is the
                // whole overlap.
                if (it0.Inicio <= it1.Inicio && it0.Fin >= it1.Fin) return it1;
            }

            return null;
        }

        /// <summary>
        /// Share of it0 covered by it1, from 0 to 1; e.g. [0,10] and [5,20] overlap for 5 of it0's
        /// 10 units, giving 0.5.
        /// </summary>
        public static double CalculaPorcentajeInterseccion(IntervaloTiempo it0, IntervaloTiempo it1)
        {
            IntervaloTiempo it = CalculaIntervaloInterseccion(it0, it1);

            if (it == null) return 0.0;

            double dif = it.getTimespan().Ticks;
            double total = it0.getTimespan().Ticks;

            return dif/ total;
        }

        public static bool IntervaloValido(IntervaloTiempo it0)
        {
            if (it0 == null) return false;
            return it0.Fin >= it0.Inicio;
        }

        /// <summary>
        /// Uses only the hour, minute and second components, so days and milliseconds are dropped;
        /// e.g. 1 day 2 hours gives 7200.
        /// </summary>
        public static double CovertirHoraaSegundos(TimeSpan dt)
        {
            double res = 0;
            res += dt.Seconds;
            res += 60 * dt.Minutes;
            res += 3600 * dt.Hours;
            return res;
        }

        public static double CovertirHoraaSegundos(DateTime dt)
        {
            double res = 0;
            res += dt.Second;
            res += 60 * dt.Minute;
            res += 3600 * dt.Hour;
            return res;
        }

        /// <summary>
        /// Tries the current-culture parser first, then two fixed formats with the invariant
        /// culture. An exact parse that yields default(DateTime) is rejected, and on failure res is
        /// reset to default.
        /// </summary>
        public static bool TryParse(String s, out DateTime res)
        {
            var fechasFormats = new[] { "yyyy-MM-dd HH:mm:ss", "yyyy:MM:dd HH:mm:ss"};

            if (DateTime.TryParse(s, out res))
            {
                return true;
            }else
            {
                foreach(String f in fechasFormats)
                
                if (DateTime.TryParseExact(s, f, CultureInfo.InvariantCulture, DateTimeStyles.None, out res))
                {
                    if(res != default(DateTime))
                    return true;
                }

                res = default(DateTime);
                return false;
            }
        }
    }
}
