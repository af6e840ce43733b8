/*
 * Abstract base for renderers that paint a numeric metadata variable onto a diagram. It reads the
 * variable from each metadata collection as a double and gathers statistics over those values.
 * From the statistics, Normalization and the two saturation factors it derives a Max/Min window,
 * then scales each value into 0 to 1 inside it. A subclass's Render chooses the elements, calls
 * InferMaxMinWindow, asks getNormalizedValue for each element and applies the result; Max and Min
 * are shared fields, so later normalizations use the last window inferred.
 */
using PMCode.models.tpa;
using PMCode.utils.math;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;
using PMCode.Models.Enhancement;
using PMCode.core.localizations;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    /// <summary>
    /// Object that allos to render a Function Variable.
    /// </summary>
    public abstract class TPAFunctionRender : ITPARenderMap
    {
        /// <summary>
        /// string containing the name of the function variable
        /// </summary>
       public string VariableName;

        /// <summary>
        /// Method that pints the Function Variable in the TPA, need to be implemented on every copy of this Method
        /// </summary>
        /// <param name="SelectedViewer"> TPAViewerEngine Object representing the TPA where the Function Variable will be rendered.</param>
       public abstract void Render(TPAViewerEngine SelectedViewer);

        /// <summary>
        /// Utilities Method to resolve render if called eith a List of ots selected Views.
        /// </summary>
        /// <param name="ViewerList">Array List with TPA Views that need the rendering.</param>
        /// <param name="SelectedViewer">TPAViewerEngine object representing the selected TPA View.</param>
        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            // The other viewers in the list are left untouched.
            this.Render(SelectedViewer);
        }

        /// <summary>
        /// Enumeration heplping to define the Method for calculating the normalization of the Values from the MetaData. The Metadata variable should represent a value between a window Max and Min Values.
        /// Types of Normalizaiton: None -  the window is inferred the same way as for ZerotoMax.
        ///                         ZerotoMax - normalize the values between Zero and Variable Max Value
        ///                         MintoMax - normalize the values between thw variable Min Value and the varaible Max Value. 
        /// </summary>
        public enum NormalizationType
        {
            None = 0,
            ZerotoMax = 1,
            MintoMax = 2
        }
        /// <summary>
        /// Definition of the type of Normalization that might be used, by default is ZerotoMax.
        /// </summary>
        public NormalizationType Normalization = NormalizationType.ZerotoMax;


        /// <summary>
        /// Window Max Value whitin the variable value are mapped.
        /// </summary>
        public double Max = 1;
        /// <summary>
        /// Window Min Valute for Minmax Normalization. Ignored for ZerotoMax Normalization
        /// </summary>
        public double Min = 0;
        /// <summary>
        /// Saturation Variable for the High Value
        /// </summary>
        public double SatHigh = 1;
        /// <summary>
        /// Saturation Variable for the Low Value
        /// </summary>
        public double SatLow = 0;

        /// <summary>
        /// Constructor for TPAFunctionRender Variable
        /// </summary>
        /// <param name="v">string with the name of the Variable</param>
        public TPAFunctionRender(string v)
        {
            VariableName = v;
        }

        /// <summary>
        /// Normalization between a certain Maximum, and a Minimum Values
        /// </summary>
        /// <param name="val">calculated for normalization</param>
        /// <param name="max">max value - if equal to min the result is not a number</param>
        /// <param name="min">min value</param>
        /// <returns></returns>
        public virtual double NormalizeMaxMin(double val, double max, double min)
        {
            // NaN is returned unchanged, so an unreadable value reaches the drawing action as NaN
            // rather than as 0 or 1.
            if (double.IsNaN(val))
                return val;
            

            // Values beyond the window are clamped: with Min 0 and Max 50, 80 becomes 1 and -5
            // becomes 0.
            if (val > max)
                return 1;

            if (val < min)
                return 0;

             // Linear scaling inside the window: with Min 20 and Max 40, 25 gives (25-20)/(40-20)
             // = 0.25.
             val = (val - min) / (max - min);

            return val;
        }

        /// <summary>
        /// Method to obtain a variable of Type double from Metadata object
        /// </summary>
        /// <param name="md">Metadata Variable</param>
        /// <param name="variable"> string with the name of the variable</param>
        /// <returns></returns>
        public virtual double getDoubleVariable(MetaDataCollection md, string variable)
        {
            try
            {
              return  Convert.ToDouble(md.Get(variable));
            }
            catch
            {
                // Any conversion failure, such as a non-numeric string or a type that cannot be
                // converted, becomes NaN instead of an exception, so one bad collection does not
                // stop the render.
                return double.NaN;
            }
        }

        /// <summary>
        /// Method to calculate the Statistics for an specific Metadata variable of Type Double
        /// </summary>
        /// <param name="data">Iterator of Metadata to be caluclated</param>
        /// <param name="namevar">string with the name of the Variable to be calculated </param>
        /// <returns></returns>
        public virtual VariableStats getVariableStatsFromDoubleVariable(IEnumerable<MetaDataCollection> data, string namevar)
        {
            IEnumerable<double> variables = null;
            // The query is deferred, so getDoubleVariable runs only when VariableStats.Calculate
            // enumerates the sequence.
            variables = from d in data
                        select this.getDoubleVariable(d,namevar);

            return (variables == null) ? null : VariableStats.Calculate(variables);
        }


        /// <summary>
        /// Method for Infering the Max and Min Value for a List of Metadata Variables that will need to be normalized within this two alues. If the NormalizationType is set to None the values are inferred as for ZerotoMax.
        /// </summary>
        /// <param name="lmd">Iterator of the Metadata that will be inferred to infer the Max and Minvalues fpr the normalization</param>
        public virtual void InferMaxMinWindow(IEnumerable<MetaDataCollection> lmd)
        {
            // Statistics are taken over every collection passed in, so the window depends on all
            // of those elements, not only on the ones later normalized.
            VariableStats var_stats = getVariableStatsFromDoubleVariable(lmd, VariableName);

            switch(Normalization)
            {
                case NormalizationType.ZerotoMax:
                default:
                    // SatHigh scales the top of the window: with a maximum of 50 and SatHigh 0.8,
                    // Max is 40, so every value of 40 or more saturates to 1.
                    Max = var_stats.MaxValue * SatHigh;
                    Min = 0;
                    break;
                case NormalizationType.MintoMax:
                    Max = var_stats.MaxValue * SatHigh;
                    // SatLow places Min at a fraction of the range above the minimum: values from
                    // 10 to 50 with SatLow 0.25 give Min 10 + 0.25*40 = 20, so everything up to 20
                    // maps to 0.
                    Min = (SatLow * (var_stats.MaxValue - var_stats.MinValue)) + var_stats.MinValue;
                    break;
            }
            
        }

        /// <summary>
        /// Method to obtain the normalized value for a certain Metadata Collection.
        /// </summary>
        /// <param name="md"> Metadata to be checked and normalized</param>
        /// <returns></returns>
        public virtual double getNormalizedValue(MetaDataCollection md)
        {
            double val = double.NaN;
            val = this.getDoubleVariable(md, VariableName);            
            // Uses the Max and Min left by the last InferMaxMinWindow call or set by hand, so
            // calling this before any inference normalizes against the default window of 0 to 1.
            val = NormalizeMaxMin(val,Max,Min);

            return val;
        }
    }
}
