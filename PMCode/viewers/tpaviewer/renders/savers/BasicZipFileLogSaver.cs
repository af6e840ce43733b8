/*
 * Stores models in a zip file as named sections: templates under TPA, trace statistics under
 * TraceStats, and node and transition event references under sections named after each model. Open
 * yields one file-backed model per stored template, while Openold rebuilds full in-memory models
 * from the stored references. Two public flags let Save skip the trace stats or the event
 * references.
 */
using PMCode.log;
using PMCode.models;
using PMCode.models.tpa;
using PMCode.models.tpa.TPA2;
using PMCode.stats;
using Telvatia.Utils;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Telvatia.Utils.ThreadSaver;
using Telvatia.Utils.Dictionary;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public class BasicZipFileLogSaver : BasicTPAStorage
    {
        public override string Name { get; } = "Basic TPAModel Zip Storage";
        public override string Extension { get; } = ".tpa.zip";

        public override IEnumerable<iTPAModel> Open(string file)
        {
            DictionaryZip<TPATemplate> templatesDict = new DictionaryZip<TPATemplate>(file, "TPA");

            foreach (var template in templatesDict.Values)
             {
                // Because Open is an iterator, the TPA section is read only when enumeration
                // starts. Each model is built from just the file path and the template name.
                yield return new ITPAModelZipFile(file, template.Name);

            }
        }

        public IEnumerable<iTPAModel> Openold(string file)
        {
            DictionaryZip<TPATemplate> templatesDict = new DictionaryZip<TPATemplate>(file, "TPA");
            DictionaryZip<StatsTable[]> traceStatsDict = new DictionaryZip<StatsTable[]>(file, "TraceStats");

            foreach (var template in templatesDict.Values)
            {
                if (traceStatsDict.ContainsKey(template.Name))
                {
                    var tpaStat = new TPATraceStats(template);
                    tpaStat.TraceStats = traceStatsDict[template.Name];
                }

                // The model starts with an empty log. Its node and transition references are then
                // filled from the two per-model sections below.
                var tpa = new MemoryTPA(template, new PMLog());

                var nodesEventsDict = new DictionaryZip<PMEventReference[]>(file, "PMNodeEventReference/" + template.Name);
                
                foreach (var key in nodesEventsDict.Keys)
                {
                    // Save writes these keys as Guid strings, so Guid.Parse turns them back into
                    // ids. A key that is not a Guid makes Guid.Parse throw.
                    tpa.NodeReferences[Guid.Parse(key)] = nodesEventsDict[key];
                }

                var transitionEventsDict = new DictionaryZip<PMEventReference[]>(file, "PMTransitionEventReference/" + template.Name);
                foreach (var key in transitionEventsDict.Keys)
                {
                    tpa.TransitionReferences[Guid.Parse(key)] = transitionEventsDict[key];
                }

                yield return tpa;
            }
        }

        /// <summary>
        /// Both flags default to true and are read on every Save call, so they can be changed
        /// between saves.
        /// </summary>
        public bool IncludeTraceStats = true;
        public bool IncludeEventsReferences = true;

        public override void Save(string file, IEnumerable<iTPAModel> tpas)
        {
            var dicTemplates = new DictionaryZip<TPATemplate>(file, "TPA");
            var dicTraceStats = new DictionaryZip<StatsTable[]>(file, "TraceStats");
            int i = 0;

            foreach (var tpa in tpas)
            {
                var template = tpa.getTPATemplate();

                // Each unnamed template gets the file name plus a counter. Saving two unnamed
                // models to "run.tpa.zip" names them "run.tpa0" and "run.tpa1", because
                // GetFileNameWithoutExtension strips only ".zip".
                if (template.Name == null)
                {
                    template.Name = Path.GetFileNameWithoutExtension(file) + i.ToString();
                    i++;
                }

                // The TPA section stores the data of the GUI skin built from the template, not the
                // template itself. The cast requires ConvertGUI to return a TPATemplateSkin.
                ITPAModelSkin skin = TPAModelHelper.ConvertGUI(new TPATemplateGUI(template));

                var template2 = ((TPATemplateSkin)skin).data;

                if (IncludeTraceStats)
                {
                    var tracestas = new TPATraceStats(template);
                    if (tracestas.TraceStats != null)
                        dicTraceStats[tpa.Name] = tracestas.TraceStats;
                }

                if (IncludeEventsReferences)
                {
                    DictionaryZip<PMEventReference[]> nodeEvents = new DictionaryZip<PMEventReference[]>(file, "PMNodeEventReference/" + tpa.Name);
                    DictionaryZip<PMEventReference[]> transitionEvents = new DictionaryZip<PMEventReference[]>(file, "PMTransitionEventReference/" + tpa.Name);
                    foreach (var node in template.Nodes)
                    {
                        nodeEvents[node.Id.ToString()] = tpa.getNodesExecutions(node.Id).ToArray();
                    }
                    foreach (var transition in template.NodeTransitions)
                    {
                        transitionEvents[transition.Id.ToString()] = tpa.getTransitionsExecutions(transition.Id).ToArray();
                    }
                }

                dicTemplates[tpa.Name] = template2;
            }
        }

    }
}
