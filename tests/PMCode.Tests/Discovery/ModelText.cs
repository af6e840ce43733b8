using System.Linq;
using PMCode.models.tpa;

namespace PMCode.Tests.Discovery
{
    public static class ModelText
    {
        /// <summary>The node transitions of a template as "A+B>C" strings, sorted.</summary>
        public static string[] Arcs(TPATemplate t)
        {
            string names(System.Collections.Generic.IEnumerable<System.Guid> ids) => string.Join("+", ids.Select(g => t.FindNodebyId(g).Name).OrderBy(n => n));
            return t.NodeTransitions.Select(nt => names(nt.SourceNodes) + ">" + names(nt.EndNodes)).OrderBy(s => s).ToArray();
        }

        public static string[] Nodes(TPATemplate t) => t.Nodes.Select(n => n.Name).OrderBy(n => n).ToArray();
    }
}
