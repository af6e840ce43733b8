/*
 * Writes a CSV of trace statistics computed from the first model's template. Each statistics
 * table, taken in name order, adds four series indexed by row position: the row name, its count,
 * its percentage and its global percentage. Nothing is written when no model is given.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.stats;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvatia.Utils;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public class BasicTraceStatsWriter : BasicTPASaver
    {
        public override string Name { get; } = "TPA Trace Stats";
        public override string Extension { get; } = ".csv";

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            if (tpas.Count() > 0)
            {
                var csv = new CSVMatrix();
                var tpa = tpas.First();
                var template = tpa.getTPATemplate();

                var stats = new TPATraceStats(template);

                foreach (var tstats in stats.TraceStats.OrderBy(s=>s.name))
                {
                    // The index restarts at zero for each table, so rows of different tables share
                    // the keys "0", "1" and so on. Row order follows the enumeration of the
                    // table's rows dictionary.
                    int i = 0;
                    foreach (var t in tstats.rows.Values)
                    {
                        csv.Data[tstats.name, i.ToString()] = t.name;
                        csv.Data[tstats.name + " Number", i.ToString()] = t.count;
                        csv.Data[tstats.name + " %", i.ToString()] = t.percentaje;
                        csv.Data[tstats.name + " global %", i.ToString()] = t.globalpercentaje;
                        i++;
                    }
                }

                File.WriteAllLines(file, csv.CreateCSV());
            }
        }

    }
}
