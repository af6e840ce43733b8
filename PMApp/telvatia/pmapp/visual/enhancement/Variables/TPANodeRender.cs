/*
 * Colours model nodes by a per-node metric. TPANodeRender.Render takes the selected viewer's
 * template and, unless InferMaxValue is off, sets the normalizer's window from every node's value.
 * It then normalises each node's value and passes it, with that node's visual, to the render
 * action. TPANodeColorRender fixes that action to node colouring and accepts a value function. The
 * concrete classes below act as their own value function: one reads a named coloured map from node
 * metadata and the others use heuristic node measures. The value function runs twice per node,
 * once for the window and once for colouring.
 */
using PMCode.algorithm.clustering.distances;
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using System.Collections.Generic;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    /// <summary>
    /// Static helpers that give the same heuristic node measures as plain functions.
    /// </summary>
    public class TPANodeFuncion
    {
        #region TPA Vars

        public static double ExecutionsNumber(TPATemplate.Node n) { return HeuristicTPADistance.ColorNodeByExecutions(n); }
        public static double AgregateDuration(TPATemplate.Node n) { return HeuristicTPADistance.ColorNodeByAggregateDuration(n); }

        #endregion


    }


    public abstract class TPANodeRender : ITPARenderMap
    {
        public abstract ITPAEstadoActionRender render { get; set; }

        public virtual ITPANodeValueFunction ObjectValueFunction { get; set; }

        public virtual VariableNormalizer normalizer { get; set; } = new VariableNormalizer();
        /// <summary>
        /// When false, the normalizer keeps whatever Max and Min it already has (1 and 0 unless
        /// set), so values are scaled against a fixed window.
        /// </summary>
        public bool InferMaxValue = true;

        /// <summary>
        /// Empty hook called by the two-argument Render before rendering, for subclasses that need
        /// the whole viewer list.
        /// </summary>
        public virtual void Init(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
        }

        public virtual void Render(TPAViewerEngine SelectedViewer)
        {
            TPATemplate template = null;
            template = SelectedViewer.getTemplate();

            // Both this pass and the loop call the value function, so it must give the same result
            // each time or the window will not match the values coloured.
            if (InferMaxValue) normalizer.InferMaxMinWindow(template.Nodes.Select(n => ObjectValueFunction.CalculateValue(n)));

            foreach (TPATemplate.Node n in template.Nodes)
            {
                // With Max 10 and Min 0, a node value of 4 is normalised to 0.4 before it is
                // passed on.
                double value = this.normalizer.getNormalizedValue(ObjectValueFunction.CalculateValue(n));
                // The node's visual is found by the template node's Id.
                render.Run(SelectedViewer.nodos[n.Id], value);
            }
        }


        public virtual void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            Init(ViewerList, SelectedViewer);
            Render(SelectedViewer);
        }

    }

    #region Tipicos


    public class TPANodeColorRender : TPANodeRender
    {
        public override ITPAEstadoActionRender render { get; set; } = new TPANodeColorActionRender();

        /// <summary>
        /// A null func leaves ObjectValueFunction unset; it must be assigned before Render, as the
        /// subclasses below do.
        /// </summary>
        public TPANodeColorRender(ITPANodeValueFunction func = null)
        {
            ObjectValueFunction = func;
        }
    }


    public class TPANodeColouredMapColorRender : TPANodeColorRender, ITPANodeValueFunction
    {
        /// <summary>
        /// Name of the metadata map whose value colours each node.
        /// </summary>
        string map;
        public double CalculateValue(TPATemplate.Node n)
        {
            // Wraps the node's metadata and reads the number stored under the map name.
            PMCode.Models.Enhancement.ColouredTPAElement colMap = new PMCode.Models.Enhancement.ColouredTPAElement(n.Metadata);
            return colMap.getMap(map);
        }

        public TPANodeColouredMapColorRender(string VariableMap): base(null)
        {
            this.map = VariableMap;
            // The instance is its own value function, so Render calls CalculateValue above.
            ObjectValueFunction = this;
        }
    }


    public class TPANodeExecutionNumber : TPANodeColorRender, ITPANodeValueFunction
    {
        /// <summary>
        /// Passes null to the base constructor and then sets itself as the value function, because
        /// "this" cannot be passed to base().
        /// </summary>
        public TPANodeExecutionNumber() : base(null) { ObjectValueFunction = this; }
        public double CalculateValue(TPATemplate.Node n)
        {
            return HeuristicTPADistance.ColorNodeByExecutions(n);
        }
    }


    public class TPANodeAgregateDuration : TPANodeColorRender, ITPANodeValueFunction
    {
        public TPANodeAgregateDuration() : base(null) { ObjectValueFunction = this; }
        public double CalculateValue(TPATemplate.Node n)
        {
            return HeuristicTPADistance.ColorNodeByAggregateDuration(n);
        }
    }


    public class TPANodeAverageCaseDuration : TPANodeColorRender, ITPANodeValueFunction
    {
        public TPANodeAverageCaseDuration() : base(null) { ObjectValueFunction = this; }
        public double CalculateValue(TPATemplate.Node n)
        {
            return HeuristicTPADistance.ColorNodeByAveragebyCaseDuration(n);
        }
    }

    #endregion
}
