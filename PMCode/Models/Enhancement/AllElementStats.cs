/*
 * Computes per-stat totals over a set of ColouredTPAElement objects; each total is worked out once
 * per stat name and then served from a cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.Models.Enhancement
{
  class AllElementStats
  {
    /// <summary>
    /// Cache of totals keyed by stat name; an entry is never recomputed once stored, so later
    /// changes to Elements or their stats do not show in getStatsSum.
    /// </summary>
    Dictionary<string, double> SUMS = new Dictionary<string, double>();
    public IEnumerable<ColouredTPAElement> Elements;

    public AllElementStats(IEnumerable<ColouredTPAElement> els)
    {
      Elements = els;
    }

    /// <summary>
    /// Lazy sequence in element order; getStat throws if an element lacks the stat.
    /// </summary>
    public IEnumerable<double> getAllStats(string stat)
    {
      foreach (ColouredTPAElement e in Elements)
      {
        yield return e.getStat(stat);
      }
    }

    public double getStatsSum(string stat)
    {
      if (!SUMS.ContainsKey(stat))
      {
        // NaN values are skipped, so stats 2, NaN and 3 sum to 5.
        SUMS[stat] = getAllStats(stat).Where(s => !Double.IsNaN(s)).Sum();
      }
      return SUMS[stat];
    }
  }
}
