/*
 * Saves the event log linked to the first given model as a CSV file; the other models are ignored,
 * and nothing is written when the sequence is empty or the model has no linked log.
 */
using PMCode.log;
using PMCode.log.factories;
using PMCode.models;
using PMCode.view.tpa;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.viewers.tpaviewer.renders.savers {
    public class eCSVTPASaver: BasicTPASaver {
        public override string Name { get; } = "eCSV Log";
        public override string Extension { get; } = ".ecsv";

        public override void Save(string file, IEnumerable<iTPAModel> tpas) {
            EventCSVLog ecsv = new EventCSVLog();
            IPMLog log = tpas.FirstOrDefault()?.getAssociatedLog();
            if (log != null) {
                ecsv.IPMLogtoCSV(log, file, true);
            }
            
        }
    }
}
