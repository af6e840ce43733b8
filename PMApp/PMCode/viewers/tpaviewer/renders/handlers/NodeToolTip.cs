/*
 * Builds the multi-line hover text for a step: the number of occurrences, then total, per-case,
 * median, mean, minimum and maximum duration. Statistics already stored in the step's metadata are
 * preferred. Only when that metadata holds none are the figures taken from an InferredNodeSkin
 * built from the step. Every duration is read as a count of minutes and formatted by the two
 * private helpers, so both sources give the same layout.
 */
using PMCode.models.tpa;
using System;
using System.Reflection.Metadata;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Linq;
using PMCode.models.tpa;
using PMCode.view.tpa.render;
using PMCode.Models.Enhancement;
using PMCode.core.localizations;

namespace PMCode.viewers.tpaviewer.renders.handlers
{
   
    
   
    public class NodeToolTip
    {
        
        private string getTimeSpanValueString(double t)
        {
            // NaN is handled here so it prints as NaN without going through TimeSpan.FromMinutes,
            // which rejects NaN by throwing.
            if (double.IsNaN(t))
                return "NaN";

            try
            {
                return getTimeSpanString(TimeSpan.FromMinutes(t));
            }
            catch(Exception e)
            {
                // FromMinutes also throws for infinities and for values outside the TimeSpan
                // range, so such statistics print as NaN instead of breaking the tooltip.
                return "NaN";
            }
        }

        private string getTimeSpanString(TimeSpan t)
        {
            // Fields are not zero-padded: 90.5 minutes gives 1:30:30, and 1500 minutes (25 hours)
            // gives 1 Days 1:0:0.
            return (t.TotalHours >= 24) ? $"{(int)t.TotalDays} Days {t.Hours}:{t.Minutes}:{t.Seconds}" : $"{(int)t.TotalHours}:{t.Minutes}:{t.Seconds}";
        }


        public virtual string getToolTip(TPATemplate.Node n, TPATemplate tpa)
        {
            string res = "";

            ColouredTPAElement cn = new ColouredTPAElement(n.Metadata);

            // Any stored statistic selects this branch, and each value shown is then read from the
            // metadata by its stat name.
            if(cn.getStatsList().Count() > 0)
            {
                res = Translations.HeatMap_NumOcurrencias + " " + cn.getStat("StatExecutionsNumber").ToString() + "\n"
                    + Translations.HeatMap_Duracion + " \n\t" + Translations.HeatMap_Total + " " + getTimeSpanValueString(cn.getStat("StatDurationSum")) 
                    + "\n\tAverage by Case  " + getTimeSpanValueString(cn.getStat("StatDurationByCase"))
                    + "\n\tMedian  " + getTimeSpanValueString(cn.getStat("StatDurationMedian"))
                    + "\n\t" + Translations.HeatMap_Media + " " + getTimeSpanValueString(cn.getStat("StatDurationAverage")) + "\n\t" + Translations.HeatMap_Minima + " " + getTimeSpanValueString(cn.getStat("StatDurationMin")) + "\n\t" + Translations.HeatMap_Maxima + " " + getTimeSpanValueString(cn.getStat("StatDurationMax"));
            }
            else
            {
                InferredTPA.InferredNodeSkin c = new InferredTPA.InferredNodeSkin(n);
                res =
                Translations.HeatMap_NumOcurrencias + " " + c.Duration.Value.Number.ToString() + "\n"
                + Translations.HeatMap_Duracion + " \n\t" + Translations.HeatMap_Total + " " + getTimeSpanValueString(c.Duration.Value.AggregatedValue)
                 + "\n\tAverage by Case  " + getTimeSpanValueString(c.DurationAveragebyCase)
                  + "\n\tMedian  " + getTimeSpanValueString(c.stats.durationMedian)
                + "\n\t" + Translations.HeatMap_Media + " " + getTimeSpanValueString(c.Duration.Value.Average) + "\n\t" + Translations.HeatMap_Minima + " " + getTimeSpanValueString(c.Duration.Value.MinValue) + "\n\t" + Translations.HeatMap_Maxima + " " + getTimeSpanValueString(c.Duration.Value.MaxValue);
             
            }

            return res;
        }
    }
}
