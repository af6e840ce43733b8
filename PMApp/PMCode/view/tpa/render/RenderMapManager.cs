/*
 * Base pieces for renders that color the model's nodes and transitions by numbers. Render first
 * records the viewers by template name and the selected viewer, then calls the subclass's
 * ExecuteRender. Subclasses turn their statistics into values in the range 0 to 1 with Normalize
 * and paint them with the ApplyColor overloads. Some overloads run through the UI dispatcher and
 * some on the calling thread. NodeColorRenderHandler instead colors the selected viewer's inner
 * nodes from one metadata statistic.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.utils.math;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using ValdeLio.Common.TPAControl.VisualElements;

namespace PMCode.view.tpa.render
{
    /// <summary>
    /// Bundles the viewers passed to a render. SelectedTPA and TPAs read the templates again from
    /// the viewers on every access.
    /// </summary>
    public class RenderContext
    {
        public TPATemplate SelectedTPA { get => SelectedView.getTemplate(); }
        public IEnumerable<TPAViewerEngine> ViewerList;
        public TPAViewerEngine SelectedView;
        public IEnumerable<TPATemplate> TPAs { get => ViewerList.Select(v => v.getTemplate()); }
    }

    public abstract class EnhancementRender: ITPARenderMap
    {
        /// <summary>
        /// The sequence is lazy: each template is fetched on the UI thread only when the caller
        /// reaches it.
        /// </summary>
        public IEnumerable<TPATemplate> IterateTemplates()
        {
            foreach(var v in ViewerList.Values)
            {
                TPATemplate res = null;
                Application.Current.Dispatcher.Invoke(() => res= v.getTemplate());
                yield return res;
            }
        }

        protected TPAViewerEngine SelectedViewer { get; set; }
        protected Dictionary<string, TPAViewerEngine> ViewerList { get; set; } = new Dictionary<string, TPAViewerEngine>();
        
        public TPATemplate getSelectedTemplate() { return SelectedViewer.getTemplate(); }
        protected abstract void ExecuteRender(RenderContext ctx);
        public void Render(List<TPAViewerEngine> _ViewerList, TPAViewerEngine _SelectedViewer)
        {
            // Cleared on every Render so names left from an earlier call cannot be looked up.
            ViewerList.Clear();
            foreach (var v in _ViewerList)
            {
                Application.Current.Dispatcher.Invoke(() => {
                    // Keyed by template name, so when two viewers show templates with the same
                    // name, the later one replaces the earlier.
                    ViewerList[v.getTemplate().Name] = v;
                });
            }
            SelectedViewer =_SelectedViewer;

            var ctx = new RenderContext { ViewerList = _ViewerList, SelectedView=_SelectedViewer };
            ExecuteRender(ctx);
        }

        private TPAViewerEngine getViewerFromTPA(PMCode.models.tpa.TPATemplate tpa)
        {
            // Returns null when no viewer with that template name was registered in the last
            // Render.
            if (ViewerList.ContainsKey(tpa.Name))
            {
                return ViewerList[tpa.Name];
            }
            return null;
        }

        /// <summary>
        /// Color stops passed with each value to getPercentageGradient: light green, then yellow,
        /// then red.
        /// </summary>
        public Color[] partitions = new Color[] {
                Color.FromArgb(0xFF,0x90, 0xEE, 0x90),
                Colors.Yellow,
                Colors.Red
            };
        public double SatHigh = 1.0;
        public double SatLow = 0.0;
        /// <summary>
        /// Scales the values in place to (value - Min) / (Max - Min) and returns the same
        /// dictionary. NaN bounds are taken from the data: 10, 20, 30 become 0, 0.5, 1. Fixed
        /// bounds Min = 0 and Max = 40 give 0.25, 0.5, 0.75, and values outside the bounds fall
        /// outside 0 to 1. An empty dictionary with NaN bounds makes Max() throw
        /// InvalidOperationException.
        /// </summary>
        public Dictionary<TPATemplate.Node, double> Normalize(Dictionary<TPATemplate.Node, double> res, double Min = double.NaN, double Max = double.NaN)
        {
            if (double.IsNaN(Max))
                Max = res.Values.Max();
            if (double.IsNaN(Min))
                Min = res.Values.Min();
            // ToArray takes a snapshot of the pairs, so the loop writes back into res without
            // enumerating it at the same time.
            foreach (var p in res.ToArray())
            {
                res[p.Key] = Max == Min ? 0 : ((p.Value - Min) - 0) / (Max - Min);
            }
            return res;
        }
        /// <summary>
        /// Same min-max scaling as the node overload, for transition values.
        /// </summary>
        public Dictionary<TPATemplate.NodeTransition, double> Normalize(Dictionary<TPATemplate.NodeTransition, double> res, double Min = double.NaN, double Max = double.NaN)
        {
            if (double.IsNaN(Max))
                Max = res.Values.Max();
            if (double.IsNaN(Min))
                Min = res.Values.Min();
            foreach (var p in res.ToArray())
            {
                res[p.Key] = Max == Min ? 0 : ((p.Value - Min) - 0) / (Max - Min);
            }
            return res;
        }

        public void ApplyColor(Dictionary<TPATemplate.Node, double> perVals, string tpa)
        {
            // The whole loop runs in one UI-thread call; the indexer throws KeyNotFoundException
            // if no viewer has that template name.
            Application.Current.Dispatcher.Invoke(() => {
                var v = ViewerList[tpa];
                foreach(var p in perVals)
                {
                   ApplyColor(p.Value, p.Key, v);
                }
            });
        }

        /// <summary>
        /// Looks up the viewer and paints on the calling thread, without the dispatcher.
        /// </summary>
        public void ApplyColor(double perValue, TPATemplate.Node n, string tpa)
        {
            TPAViewerEngine v = ViewerList[tpa];
            ApplyColor(perValue, n, v);
        }
        
        public void ApplyColor(double perValue, TPATemplate.Node n, TPATemplate tpa)
        {
            TPAViewerEngine v = getViewerFromTPA(tpa);
            ApplyColor(perValue, n, v);
        }

        public void ApplyColor(double perValue, TPATemplate.Node n, TPAViewerEngine v)
        {
            
            Brush cl = Telvatia.Utils.DrawingHelper.getPercentageGradient(perValue, partitions); 
            // The visual node is found by the model node's Id in the viewer's nodos map.
            v.nodos[n.Id].ColorNodo = cl;
        }

        public void ApplyColorDispatcher(Estado e, Brush b)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                e.ColorNodo = b;
            });
        }

        public void ApplyColor(Brush b, TPATemplate.Node n, string tpa)
        {
            TPAViewerEngine v = ViewerList[tpa];
            v.nodos[n.Id].ColorNodo =  b;
        }

        public void ApplyColor(double perValue, TPATemplate.NodeTransition t, string tpa)
        {
            TPAViewerEngine v = ViewerList[tpa];
            var cl = Telvatia.Utils.DrawingHelper.getPercentageGradient(perValue,partitions);
            v.transiciones[t.Id].ColorLine = cl;
        }
        public void ApplyColor(Brush b, TPATemplate.NodeTransition t, string tpa)
        {
            // BeginInvoke is asynchronous, so this returns before the line color changes, and the
            // viewer lookup happens later on the UI thread.
            Application.Current.Dispatcher.BeginInvoke(new Action(() =>
            {
                TPAViewerEngine v = ViewerList[tpa];
                v.transiciones[t.Id].ColorLine = b;
            }));
        }

    }

    public class NodeColorRenderHandler<T>: ColorRenderHandler<T>
    {
        public double MaxValue = 1.0;
        public double MinValue = 0.0;

        public bool InferStats = true;
        /// <summary>
        /// Colors the selected viewer's nodes by the T statistic. Starting and final nodes keep
        /// their color, and an empty or missing node list leaves everything unchanged.
        /// </summary>
        public override void Render(TPAViewerEngine tve)
        {
            var temp = tve.getTemplate();
            if (temp.Nodes == null || temp.Nodes.Count == 0)
                return;
            
            // When InferStats is set, MaxValue is replaced on every render by the aggregated value
            // over all nodes' metadata; MinValue keeps its set value.
            if (InferStats)
            {
                var stats = getGeneralStats(temp.Nodes.Select(n => n.Metadata));
                MaxValue = stats.AggregatedValue;
            }
            // The partition must be built before getBrush, because it sets the range that values
            // are mapped into.
            CreateDefaultPartition(MaxValue, MinValue);
            foreach(var n in temp.Nodes)
            {
                Estado node = tve.nodos[n.Id];
                if (!n.IsStartingNode && !n.IsFinalNode)
                {
                    var val = getValue(n.Metadata);
                    node.ColorNodo = getBrush(val);
                }
            }
        }
    }


}
