/*
 * Saves a model as JSON text in a .json.tpa file.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.viewers.tpaviewer.renders.savers;
using System.Collections.Generic;
using System.Linq;

namespace PMApp.Windows.tpaviewer.renders.savers
{
    public class JSONTPASaver : BasicTPASaver
    {
        
        public override string Name { get; } = "JSon TPA Model";

        public override string Extension
        {
            get;  } = ".json.tpa";

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            // Only the first model of the sequence is written, replacing any existing file
            // content; an empty sequence makes First throw InvalidOperationException.
            System.IO.File.WriteAllText(file, tpas.First().getTPATemplate().ToJson());
        }
    }
}
