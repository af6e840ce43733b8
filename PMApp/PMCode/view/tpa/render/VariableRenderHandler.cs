/*
 * Reads a number from node metadata for the attribute type T and builds colors from it. The kind
 * of T is found at run time: VariableStats attributes give the Number, Average or aggregated value
 * chosen by typeVariableStats, while double and int attributes give the stored value. The metadata
 * key is always MetaDataAttribute.getIDName(typeof(T)). ColorRenderHandler adds a private
 * ColorRender that turns these values into brushes.
 */
using PMCode.models.tpa;
using PMCode.utils.math;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.view.tpa.render
{
    public abstract class VariableRenderHandler<T>: ITPARenderMap
    {
        /// <summary>
        /// Chooses which VariableStats field is read; any value other than Number or Average reads
        /// AggregatedValue.
        /// </summary>
        public VariableStatsTypeValue typeVariableStats = VariableStatsTypeValue.Aggregated;

        /// <summary>
        /// Returns VariableStats over the values of all the given collections, or null when T is
        /// none of the three supported attribute kinds.
        /// </summary>
        public VariableStats getGeneralStats(IEnumerable<MetaDataCollection>data)
        {
            IEnumerable<double> dataToStats = null;

            if (typeof(MetaDataAttribute<VariableStats>).IsAssignableFrom(typeof(T)))
            {
                switch (typeVariableStats)
                {
                    case VariableStatsTypeValue.Number:
                        // Select is deferred, so the metadata is read only when Calculate
                        // enumerates the sequence.
                        dataToStats = data.Select(d => d.Getas<VariableStats>(MetaDataAttribute.getIDName(typeof(T))).Number);
                        break;
                    case VariableStatsTypeValue.Average:
                        dataToStats = data.Select(d => d.Getas<VariableStats>(MetaDataAttribute.getIDName(typeof(T))).Average);
                        break;
                    default:
                        dataToStats = data.Select(d => d.Getas<VariableStats>(MetaDataAttribute.getIDName(typeof(T))).AggregatedValue);
                        break;
                }
            }
            // These checks are not chained with else, so if T matches more than one kind, the
            // later check replaces the earlier sequence.
            if (typeof(MetaDataAttribute<double>).IsAssignableFrom(typeof(T)))
            {
                dataToStats = data.Select(d => d.Getas<double>(MetaDataAttribute.getIDName(typeof(T))));
            }
            if (typeof(MetaDataAttribute<int>).IsAssignableFrom(typeof(T)))
            {
                dataToStats = data.Select(d => d.Getas<int>(MetaDataAttribute.getIDName(typeof(T)))).Select(n=>(double)n);
            }
            if (dataToStats == null)
                return null;

            return VariableStats.Calculate(dataToStats);
        }

        /// <summary>
        /// Returns the value of one collection in the same way; a VariableStats match returns at
        /// once, and NaN means T is of no supported kind.
        /// </summary>
        public double getValue(MetaDataCollection data)
        {
            if (typeof(MetaDataAttribute<VariableStats>).IsAssignableFrom(typeof(T)))
            {
                var st= data.Getas<VariableStats>(MetaDataAttribute.getIDName(typeof(T)));
                switch (typeVariableStats)
                {
                    case VariableStatsTypeValue.Number:
                        return st.Number;
                    case VariableStatsTypeValue.Average:
                        return st.Average;
                    default:
                        return st.AggregatedValue;
                }
            }
            if (typeof(MetaDataAttribute<double>).IsAssignableFrom(typeof(T)))
            {
                return data.Getas<double>(MetaDataAttribute.getIDName(typeof(T)));
            }else
            if (typeof(MetaDataAttribute<int>).IsAssignableFrom(typeof(T)))
            {
                // The int is widened to double on return.
                return data.Getas<int>(MetaDataAttribute.getIDName(typeof(T)));
            }
            return Double.NaN;
        }


        /// <summary>
        /// The viewer list is ignored; only the selected viewer is rendered.
        /// </summary>
        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            Render(SelectedViewer);
        }

        public abstract void Render(TPAViewerEngine tve);
    }

    public abstract class ColorRenderHandler<T> : VariableRenderHandler<T>
    {
        /// <summary>
        /// Each handler owns its own ColorRender, so partitions and saturation settings are not
        /// shared between handlers.
        /// </summary>
        ColorRender render = new ColorRender();
        public double SatHigh { get => render.SatHigh; set => render.SatHigh = value; }
        public double SatLow { get => render.SatLow; set => render.SatLow = value; }
        /// <summary>
        /// With no arguments, the default partition covers 0 to 1, which matches values from
        /// Normalize.
        /// </summary>
        public void CreateDefaultPartition(double max = 1.0, double min = 0.0)
        {
            this.render.CreateDefaultPartition(max, min);
        }
        public void AddPartition(double max, double min, params Color[] colors)
        {
            this.render.AddPartition(max, min, colors);
        }

        public Brush getBrush(double val)
        {
            return render.getBrush(val);
        }
    }
}
