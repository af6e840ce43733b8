/*
 * Builds the hover text for a transition between steps. When the transition's metadata carries
 * statistics, the text follows the step tooltip: occurrences, then total, per-case, median, mean,
 * minimum and maximum durations, each read as minutes. Otherwise an InferredNodeTransitionSkin is
 * built, and the text shows the transition's expression, its execution count and its average
 * executions per case, with no duration lines.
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
   
    
   
    public class NodeTransitionToolTip
    {
        
        private string getTimeSpanValueString(double t)
        {
            if (double.IsNaN(t))
                return "NaN";

            try
            {
                // Minutes are converted through TimeSpan, so 45 minutes prints as 0:45:0; infinite
                // or out-of-range values throw here and print as NaN.
                return getTimeSpanString(TimeSpan.FromMinutes(t));
            }
            catch(Exception e)
            {
                return "NaN";
            }
        }

        private string getTimeSpanString(TimeSpan t)
        {
            return (t.TotalHours >= 24) ? $"{(int)t.TotalDays} Days {t.Hours}:{t.Minutes}:{t.Seconds}" : $"{(int)t.TotalHours}:{t.Minutes}:{t.Seconds}";
        }


        public virtual string getToolTip(TPATemplate.NodeTransition nt, TPATemplate tpa)
        {
            string res = "";

            ColouredTPAElement n = new ColouredTPAElement(nt.Metadata);


            if (n.getStatsList().Count() > 0)
            {
                res = Translations.HeatMap_NumOcurrencias + " " + n.getStat("StatExecutionsNumber").ToString() + "\n"
                     + Translations.HeatMap_Duracion + " \n\t" + Translations.HeatMap_Total + " " + getTimeSpanValueString(n.getStat("StatDurationSum"))
                      + "\n\tAverage by Case  " + getTimeSpanValueString(n.getStat("StatDurationByCase"))
                       + "\n\tMedian  " + getTimeSpanValueString(n.getStat("StatDurationMedian"))
                     + "\n\t" + Translations.HeatMap_Media + " " + getTimeSpanValueString(n.getStat("StatDurationAverage")) + "\n\t" + Translations.HeatMap_Minima + " " + getTimeSpanValueString(n.getStat("StatDurationMin")) + "\n\t" + Translations.HeatMap_Maxima + " " + getTimeSpanValueString(n.getStat("StatDurationMax"));
            }
            else
            {
                InferredTPA.InferredNodeTransitionSkin c = new InferredTPA.InferredNodeTransitionSkin(nt);

                // Only this fallback puts the expression on the first line; the statistics branch
                // leaves it out.
                res = nt.Expression + "\n";
                res +=
                Translations.HeatMap_NumOcurrencias + " " + c.Executions.Value.ToString() + "\n";
                // The per-case average is printed with its default ToString, not formatted as a
                // duration.
                res +=
                "\tAverage by Case  " + c.ExecutionsAveragebyCase.ToString() + "\n";
            }

            return res;
        }
    }
}
