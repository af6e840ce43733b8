/*
 * Base for renderers that map a numeric metadata variable onto diagram elements. A subclass's
 * Render gathers the elements' metadata and calls InferMaxMinWindow to set Max and Min from the
 * variable's statistics. It then turns each element's value into a number from 0 to 1 with
 * getNormalizedValue and hands it to a drawing action. The list overload draws only the selected
 * viewer.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;
using PMCode.Models.Enhancement;
using PMCode.core.localizations;
using PMCode.utils.math;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    public abstract class TPAVariableRender : ITPARenderMap
    {
       public string VariableName;

       public abstract void Render(TPAViewerEngine SelectedViewer);

        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            this.Render(SelectedViewer);
        }

        public enum NormalizationType
        {
            ZerotoMax = 0,
            MintoMax = 1
        }
        public NormalizationType Normalization = NormalizationType.ZerotoMax;


        /// <summary>
        /// Both subclasses call InferMaxMinWindow on every Render, which overwrites Max and Min, so
        /// the window is steered through Normalization, SatHigh and SatLow.
        /// </summary>
        public double Max = 1;
        public double Min = 0;

        public double SatHigh = 1;
        public double SatLow = 0;

        public TPAVariableRender(string v)
        {
            VariableName = v;
        }

        public virtual double NormalizeMaxMin(double val, double max, double min)
        {
            if (double.IsNaN(val))
                return val;
            

            if (val > max)
                return 1;

            if (val < min)
                return 0;

             // Example with Min 20 and Max 40: 30 maps to 0.5, 45 to 1 and 15 to 0. NaN input
             // passes through, and when Max equals Min an in-range value yields NaN.
             val = (val - min) / (max - min);

            return val;
        }

        public virtual double getDoubleVariable(MetaDataCollection md, string variable)
        {
            try
            {
              return  Convert.ToDouble(md.Get(variable));
            }
            catch
            {
                return double.NaN;
            }
        }

        public virtual VariableStats getVariableStatsFromDoubleVariable(IEnumerable<MetaDataCollection> data, string namevar)
        {
            IEnumerable<double> variables = null;
            variables = from d in data
                        select this.getDoubleVariable(d,namevar);

            return (variables == null) ? null : VariableStats.Calculate(variables);
        }


        public virtual void InferMaxMinWindow(IEnumerable<MetaDataCollection> lmd)
        {
            VariableStats var_stats = getVariableStatsFromDoubleVariable(lmd, VariableName);

            switch(Normalization)
            {
                case NormalizationType.ZerotoMax:
                    Max = var_stats.MaxValue * SatHigh;
                    Min = 0;
                    break;
                case NormalizationType.MintoMax:
                    Max = var_stats.MaxValue * SatHigh;
                    // Example: values from 10 to 50 with SatHigh 0.8 and SatLow 0.25 give Max 40
                    // and Min 0.25*40+10 = 20; ZerotoMax with SatHigh 1 would instead give Max 50
                    // and Min 0.
                    Min = (SatLow * (var_stats.MaxValue - var_stats.MinValue)) + var_stats.MinValue;
                    break;
            }
            
        }

        public virtual double getNormalizedValue(MetaDataCollection md)
        {
            double val = double.NaN;
            val = this.getDoubleVariable(md, VariableName);            
            val = NormalizeMaxMin(val,Max,Min);

            return val;
        }
    }

    public class Normalizer
    {

    }

}
