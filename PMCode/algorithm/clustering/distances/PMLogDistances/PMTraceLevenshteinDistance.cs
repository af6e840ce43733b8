/*
 * Measures how far apart two traces are as an edit distance over their event sequences, supplying
 * per-event insertion, deletion and substitution costs to the LevenshteinDistance base. Insertion
 * and deletion costs come from the first regex key that matches the activity name. The event's
 * duration is added to that cost unless TopologicalDistance is set. Substitution gets a finite
 * cost only between events with the same activity name.
 */
using PMCode.log;
using PMCode.utils.math;

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace PMCode.algorithm.clustering.distances.PMLogDistances
{
    /// <summary>
    /// 
    /// 
    /// https://studiousguy.com/minimum-number-of-deletions-insertions-transform-one-string-another-set-2/
    /// </summary>
    public class PMTraceLevenshteinDistance : LevenshteinDistance<PMEvent>, IDistance<PMTrace>
    {
        /// <summary>
        /// Regex patterns mapped to a base insertion cost. The default '.' matches any name
        /// containing a character other than a newline.
        /// </summary>
        public Dictionary<string, double> NewActivityPatternCost = new Dictionary<string, double>
        {
            {".",100 }
        };
        public Dictionary<string, double> DelActivityPatternCost = new Dictionary<string, double>
        {
            {".",100 }
        };

        public Func<PMEvent, double> ColorCost = DefaultColorCost;

        public bool verbo = true;

        public bool TopologicalDistance = false;

        public override double AdditionCost(PMEvent o0)
        {

            // Keys are tried in dictionary enumeration order and the first match wins. A name
            // matching no pattern, such as an empty one, costs double.MaxValue.
            foreach (var p in NewActivityPatternCost.Keys)
            {
                Regex r = new Regex(p);

                if (r.IsMatch(o0.ActivityName))
                {
                    double ctotal = NewActivityPatternCost[p];
                    // With DefaultColorCost, an event lacking End adds NaN, so the whole cost
                    // becomes NaN.
                    if (!TopologicalDistance)
                        ctotal += ColorCost(o0);

                    return ctotal;
                }
            }

            return double.MaxValue;
        }

        public double CalculateDistance(PMTrace e0, PMTrace e1)
        {
            return base.CalculateDistance(e0.Events, e1.Events);
        }

        public override double DeletionCost(PMEvent o0)
        {
            
            // Same lookup as for additions but over the deletion table, so the two tables can
            // price an activity differently.
            foreach (var p in DelActivityPatternCost.Keys)
            {
                Regex r = new Regex(p);

                if (r.IsMatch(o0.ActivityName))
                {
                    double ctotal = DelActivityPatternCost[p];
                    if (!TopologicalDistance)
                        ctotal += ColorCost(o0);

                    return ctotal;
                }
            }

            return double.MaxValue;
        }

        public override double SubstitutionCost(PMEvent o0, PMEvent o1)
        {
            // For the same activity, the cost is the difference of the two durations, e.g. 2.5 and
            // 1 days give 1.5, or 0 in topological mode. Different activities get double.MaxValue.
            if (o0.ActivityName == o1.ActivityName)
            {
                if (TopologicalDistance)
                    return 0;
                else
                    return Math.Abs(ColorCost(o0) - ColorCost(o1));
            }
            else
                return double.MaxValue;
        }

        /// <summary>
        /// Duration in days from Start to End, e.g. a 36-hour event gives 1.5; NaN when End is
        /// unset.
        /// </summary>
        public static double DefaultColorCost(PMEvent act)
        {
            if (act.End.HasValue)
            {
                return (act.End.Value - act.Start).TotalDays;
            }
            return double.NaN;
        }
    }
}
