/*
 * Writes a CSV of per-node statistics for the first model only. Nodes are taken in name order, and
 * each node's metadata is wrapped so its stats can be read. Every stat becomes a cell keyed by
 * stat name and node name. Nothing is written when no model is given.
 */
using PMCode.models;
using PMCode.models.tpa;
using PMCode.Models.Enhancement;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvatia.Utils;

namespace PMCode.viewers.tpaviewer.renders.savers
{
	public class BasicStatsWriter : BasicTPASaver
    {
        public override string Name { get; } = "TPA Node Stats";
        public override string Extension { get; } = ".csv";

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            if (tpas.Count() > 0) {
                string[] stats = null; 
                var csv = new CSVMatrix();
                var template = tpas.First().getTPATemplate();

                foreach (var node in template.Nodes.OrderBy(n0 => n0.Name)) {

                    var cl = new ColouredTPAElement(node.Metadata);

                    //Select stats
                    if (stats == null) {
                        // The stat names are fixed once, from the first node in name order, and
                        // sorted. A stat that only later nodes carry is not written.
                        stats = cl.getStatsList().OrderBy(s => s).ToArray();
                    }

                    foreach (var s in stats) {
                        csv.Data[s, node.Name] = cl.getStat(s);
                    }
                } 
                
                File.WriteAllLines(file, csv.CreateCSV());
            }
        }

    }
}
