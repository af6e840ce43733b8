/*
 * Reads the named variable from each metadata collection as a double and passes the whole sequence
 * to VariableStats.Calculate, returning its statistics; NodeColorDoubleVariableRender uses it to
 * find its colour range.
 */
using System.Collections.Generic;
using Telvatia.Utils.Metadata;
using PMCode.utils.math;
using System.Linq;

namespace PMCode.viewers.tpaviewer.renders.handlers.core
{
    public class VariableRenderHelper
    {
       public static VariableStats getGeneralStatsFromDouble(IEnumerable<MetaDataCollection> data, string namevar)
        {
            IEnumerable<double> variables = null;
            variables = from d in data 
                        select d.Getas<double>(namevar);

            return (variables == null) ? null : VariableStats.Calculate(variables);
        }
    }
}
