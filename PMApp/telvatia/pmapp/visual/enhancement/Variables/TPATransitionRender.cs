/*
 * Colours model transitions by a per-transition metric, in the same way as the node renderers.
 * Render always infers the normalizer window from every transition's value, then normalises each
 * value and passes it, with the transition's visual, to the render action. Unlike the node version
 * there is no InferMaxValue switch and no Init hook, and the two-argument Render ignores the
 * viewer list. The concrete classes set themselves as the value function and read a coloured map
 * from metadata or the execution heuristic.
 */
using PMCode.models.tpa;
using PMCode.view.tpa;
using PMCode.view.tpa.render;
using System.Collections.Generic;
using System.Linq;
using ValdeLio.Common.TPAControl.VisualElements;

namespace telvatia.pmapp.visual.enhancement.Variables
{
    public abstract class TPATransitionRender: ITPARenderMap
    {
        public virtual ITPATransitionValueFunction ObjectValueFunction { get; set; }
        public virtual ITPATransitionActionRender render { get; set; }

        public virtual VariableNormalizer normalizer { get; set; } = new VariableNormalizer();

        public void Render(TPAViewerEngine SelectedViewer)
        {
            TPATemplate template = SelectedViewer.getTemplate();

            // Always recalculated, so a hand-set Max or Min is overwritten unless Normalization is
            // None.
            normalizer.InferMaxMinWindow(template.NodeTransitions.Select(n => ObjectValueFunction.CalculateValue(n)));

            foreach (TPATemplate.NodeTransition n in template.NodeTransitions)
            {
                double value = normalizer.getNormalizedValue(ObjectValueFunction.CalculateValue(n));
                // The transition's visual is found by the template transition's Id.
                render.Run(SelectedViewer.transiciones[n.Id], value);
            }
        }

        public void Render(List<TPAViewerEngine> ViewerList, TPAViewerEngine SelectedViewer)
        {
            // The viewer list plays no part; only the selected viewer is coloured.
            Render(SelectedViewer);
        }
    }

    #region Tipicos

    public class TPATransitionColorRender : TPATransitionRender
    {
        public override ITPATransitionActionRender render { get; set; } = new TPATransitionColorActionRender();

        /// <summary>
        /// A null func leaves ObjectValueFunction unset until a subclass assigns it.
        /// </summary>
        public TPATransitionColorRender(ITPATransitionValueFunction func = null)
        {
            ObjectValueFunction = func;
        }
    }

    public class TPATransitionColouredMapColorRender : TPATransitionColorRender, ITPATransitionValueFunction
    {
        /// <summary>
        /// Name of the metadata map whose value colours each transition.
        /// </summary>
        string map;
        public double CalculateValue(TPATemplate.NodeTransition n)
        {
            PMCode.Models.Enhancement.ColouredTPAElement colMap = new PMCode.Models.Enhancement.ColouredTPAElement(n.Metadata);
            return colMap.getMap(map);
        }

        public TPATransitionColouredMapColorRender(string VariableMap) : base(null)
        {
            this.map = VariableMap;
            // The instance is its own value function after base(null), since "this" cannot be
            // passed to the base constructor.
            ObjectValueFunction = this;
        }
    }


    public class TPATransitionExecutionNumber : TPATransitionColorRender, ITPATransitionValueFunction
    {
        public TPATransitionExecutionNumber() : base(null) { ObjectValueFunction = this; }
        public double CalculateValue(TPATemplate.NodeTransition n)
        {
            return PMCode.algorithm.clustering.distances.HeuristicTPADistance.ColorNodeTranstionByExecutions(n);
        }
    }

    #endregion
}
