/*
 * Writes a CSV of execution durations, in minutes, for every node of the first model. Cells are
 * keyed by node name and by each execution's position in that node's list. Nothing is written when
 * no model is given.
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
    public class BasicNodeDurationsStatsWriter : BasicTPASaver
    {
        public override string Name { get; } = "TPA Node Durations";
        public override string Extension { get; } = ".csv";

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            if (tpas.Count() > 0) {
                var csv = new CSVMatrix();
                var tpa = tpas.First();
                var template = tpa.getTPATemplate();

                foreach (var node in template.Nodes.OrderBy(n0 => n0.Name)) {
                    var ds = tpa.getNodesExecutions(node.Id).Select(e => e.Duration.TotalMinutes).ToArray();

                    for (int i = 0; i < ds.Length; i++) {
                        // The position is written as text, so a node with three executions fills
                        // keys "0", "1" and "2". Nodes with fewer executions have no value for the
                        // higher keys.
                        csv.Data[node.Name, i.ToString()] = ds[i];
                    }
                }

                File.WriteAllLines(file, csv.CreateCSV());
            }
        }

    }
}
