/*
 * Reads and writes models in one zip file through three dictionaries over that file, labelled LOG,
 * STATS and TPA. Open rebuilds an in-memory model for each stored template, using the log stored
 * under the template's name. Save writes each model's template and freshly computed stats under
 * the model name, plus its log, and reports progress through a shared log.
 */
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using Telvatia.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public class ZipFileLogSaver : BasicTPAStorage
    {
        public override string Name { get; } = "Zip TPA";
        public override string Extension { get; } = ".tpa.zip";

        public override IEnumerable<iTPAModel> Open(string file)
        {
            var logsDicZip = new DictionaryZip<PMLog>(file, "LOG");
            var statsDicZip = new DictionaryZip<InferredTPAStats>(file, "STATS");
            var templates = new DictionaryZip<TPATemplate>(file, "TPA");

            var result = new List<iTPAModel>();
            SharedLog l = new SharedLog("Open Log Zip", templates.Count, true);

            foreach (TPATemplate t in templates.Values)
            {
                l.NewEvent();

                var itpa = new InferredTPA(t);

                // The log and stats are looked up by the template's name, so they are found only
                // when the LOG and STATS entries were stored under that same name.
                itpa.AssociatedPMLog.Value = logsDicZip[t.Name];
                itpa.stats = statsDicZip[t.Name];

                var tpaCoded = new MemoryTPA(t, logsDicZip[t.Name]);
                result.Add(tpaCoded);
            }

            l.Stop();

            return result;
        }

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            var logsDicZip = new DictionaryZip<PMLog>(file, "LOG");
            var templates = new DictionaryZip<TPATemplate>(file, "TPA");
            var statsDicZip = new DictionaryZip<InferredTPAStats>(file, "STATS");
            SharedLog l = new SharedLog("Saving Log Zip", tpas.Count(), true);

            foreach (iTPAModel tCoded in tpas)
            {
                var t = tCoded.getTPATemplate();
                templates[tCoded.Name] = t;

                var inferred = new InferredTPA(t);
                statsDicZip[tCoded.Name] = inferred.stats;

                // The log is stored under the model name, which Open looks it up by; a model
                // without a PMLog still gets an empty log entry.
                if (tCoded.getAssociatedLog() is PMLog log)
                {
                    logsDicZip[tCoded.Name] = log;
                } else
                {
                    logsDicZip[tCoded.Name] = new PMLog();
                }

                l.Stop();
            }
        }
    }
}
