/*
 * Runs the PALIA Plus discovery pipeline on an IPMLog and yields a TPATemplate or an iTPAModel.
 * Both entry points build a prefix acceptor tree, merge it in parallel or classically, apply
 * onward merging and optional node grouping, then drop useless transitions. InfiereEsquema also
 * removes repeated transitions and audits the template, while InfiereiTPAModel instead computes a
 * layout, converts into a model and can add maps. The public properties forward to settings on the
 * stage objects made in the constructor, which all share one SharedLog.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.core.localizations;
using PMCode.log;
using PMCode.models;
using PMCode.Models.Enhancement;
using PMCode.models.tpa;
using PMCode.stats;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace PMCode.algorithm.PALIA.core
{
    public class PALIAPlusAlgorithm : VerbosityAlgorithm, IVerbosity
    {
        public static PALIAVerbosityEvent OnPALIAVerbosity;
        public static PALIAInferenceEvent OnPALIAInference;
        public static PALIADEBUGEvent OnPALIADebug;

        ArbolAceptorParalelo arbol;
        MergeParalelo Merge;
        OnwardMerge OMerge;

        /// <summary>
        /// Stored on sl.tt rather than in this class, so it lives on the same log object the stages
        /// receive.
        /// </summary>
        public string TaskId 
        { get { return sl.tt.TaskName; }
            set { sl.tt.TaskName = value; } }
        /// <summary>
        /// These settings live on the stage objects, not here, so they take effect on the next
        /// inference run that uses those stages.
        /// </summary>
        public bool OnwardMerge_MergeOnlyFromSameNodes {
            get { return OMerge.MergeOnlyFromSameNodes; }
            set { OMerge.MergeOnlyFromSameNodes = value; }
        }
        public bool EquivalentParallelNodeFusion
        {
            get { return Merge.ParallelNodeMerge; }
            set {
                Merge.ParallelNodeMerge = value;
            }
        }

        public bool EquivalentSimpleNodeFusion
        {
            get { return Merge.SimpleNodeMerge; }
            set { Merge.SimpleNodeMerge = value; }
        }
        public bool OnwardMerge_AllowForewordMerge
        {
            get { return OMerge.AllowForewordMerge; }
            set { OMerge.AllowForewordMerge = value; }
        }
        public bool EnableTraceLog { get{ return traceLog.Enabled; }
            set {
                traceLog.Enabled = value;
            } }

        public bool ParallelInference = true;
        public bool GroupNodes = false;
        public bool EndBasedParallelTreeSync = true;
        public bool optimizedTree = true;
        bool HomogeneizaEntrada = false;
        public bool ComputeTraceStats = false;
        public bool ComputeMaps = true;

        /// <summary>
        /// The log is replaced before the stages are created so arbol, Merge and OMerge all receive
        /// this log; silent = true passes false as the third SharedLog argument.
        /// </summary>
        public PALIAPlusAlgorithm(bool silent= false) : base()
        {
            this.sl = new Telvatia.Utils.SharedLog("PALIA Plus Algorithm", 1000, !silent);
            this.sl.Granularity = 100;

            sl.tt.TaskName = TaskId;
            arbol = new ArbolAceptorParalelo(sl);
            Merge = new MergeParalelo(sl);
            OMerge = new OnwardMerge(sl);
        }

        
        public static bool EnableClassicLog = false;

        public static void DibujaDebug(TPATemplate isc)
        {
            if (OnPALIADebug != null)
                OnPALIADebug(isc);
        }

        /// <summary>
        /// Returns the merged TPATemplate itself; the InferredTPA built near the end only computes
        /// stats and records the sample count.
        /// </summary>
        public TPATemplate InfiereEsquema(IPMLog m)
        {
            traceLog.Write("Iniciando Inferencia " + m.CorpusId, 0, TraceEventType.Start);
            if (HomogeneizaEntrada)
            {
                m = PALIACommonPMLog.HomogeinizaEntradaPMLog(m, true, true);
            }
            EscribeVerbosity(1, Translations.PALIAAlgorithm_CreandoArbolAceptorDePrefijos);
            TPATemplate res = arbol.CreaArbolAceptorPrefijos(m, ParallelInference);
            // With parallel inference on but tree sync not end based, nodes are parallelized in a
            // separate step before merging.
            if (ParallelInference && !EndBasedParallelTreeSync)
                res = Merge.RealizarParalelizacionNodos(res);

            EscribeVerbosity(1, Translations.PALIAAlgorithm_RealizandoMergeParalelo);

            if (ParallelInference)
                res = Merge.RealizarMergeParalelo(res);
            else
                res = Merge.RealizarMergeClasico(res);

            EscribeVerbosity(1, Translations.PALIAAlgorithm_RealizandoOnwardMerge);
            res = OMerge.RealizarOnwardMerge(res);

            // Grouping runs after onward merge and before transition cleanup, so the cleanup sees
            // the grouped template.
            if (GroupNodes)
            {
                EscribeVerbosity(1, Translations.PALIAAlgorithm_AgrupandoNodosCompatibles);
                AgrupacionNodos k = new AgrupacionNodos(sl);
                res = k.AgrupacionNodosCompatibles(res);
            }

            EscribeVerbosity(1, Translations.PALIAAlgorithm_EliminandoTransicionesInutiles);
            PALIACommon.EliminaTransicionesInutiles(res, this);



            EscribeVerbosity(1, Translations.PALIAAlgorithm_EliminandoTransicionesRepetidas);
            PALIACommon.EliminaTransicionesRepetidas(res, this);

            PALIAAudit.Audit(res);

            var inferenced = new InferredTPA(res);
            inferenced.CalculaStats();
            res.Name = m.CorpusId;
            inferenced.NumSamples = m.Count();
            sl.Stop(Translations.PALIAAlgorithm_FinProcessMining);
            return res;
        }

        /// <summary>
        /// Runs InfiereiTPAModel on each log in turn and returns one model per log in the same
        /// order; an empty input gives an empty list.
        /// </summary>
        public IEnumerable<iTPAModel> ProcessDiscovery(IEnumerable<IPMLog> logs)
        {
            List<iTPAModel> lm = new List<iTPAModel>();
            foreach (var m in logs) {
                var res=InfiereiTPAModel(m);
                lm.Add(res);
            }

            if (ComputeTraceStats)
            {
                var resStats = TPATraceStats.CreateStats(lm).ToArray();
            }
            return lm;
        }

        /// <summary>
        /// Like InfiereEsquema, but fills an iTPAModel: a given model is filled in, otherwise a
        /// MemoryTPA is created from m. QuickArbolAceptor builds the tree when optimizedTree is
        /// set.
        /// </summary>
        public iTPAModel InfiereiTPAModel(IPMLog m, iTPAModel model=null)
        {
            if (model == null) {
                model = new MemoryTPA(null,m);
            }


            traceLog.Write("Iniciando Inferencia " + m.CorpusId, 0, TraceEventType.Start);
            if (HomogeneizaEntrada)
            {
                m = PALIACommonPMLog.HomogeinizaEntradaPMLog(m, true, true);
            }
            EscribeVerbosity(1, Translations.PALIAAlgorithm_CreandoArbolAceptorDePrefijos);
            TPATemplate res = null;
            if (optimizedTree)
            {
                QuickArbolAceptor q = new QuickArbolAceptor(sl);
                res = q.CreaArbolAceptorPrefijos(m, ParallelInference);
            }
            else
            {
                res = arbol.CreaArbolAceptorPrefijos(m, ParallelInference);
            }

            if (ParallelInference && !EndBasedParallelTreeSync)
                res = Merge.RealizarParalelizacionNodos(res);

            EscribeVerbosity(1, Translations.PALIAAlgorithm_RealizandoMergeParalelo);

            if (ParallelInference)
                res = Merge.RealizarMergeParalelo(res);
            else
                res = Merge.RealizarMergeClasico(res);

            EscribeVerbosity(1, Translations.PALIAAlgorithm_RealizandoOnwardMerge);
            res = OMerge.RealizarOnwardMerge(res);

            if (GroupNodes)
            {
                EscribeVerbosity(1, Translations.PALIAAlgorithm_AgrupandoNodosCompatibles);
                AgrupacionNodos k = new AgrupacionNodos(sl);
                res = k.AgrupacionNodosCompatibles(res);
            }

            EscribeVerbosity(1, Translations.PALIAAlgorithm_EliminandoTransicionesInutiles);
            PALIACommon.EliminaTransicionesInutiles(res, this);

            // The layout is computed after useless transitions are removed, on an InferredTPA
            // wrapping res.
            EscribeVerbosity(1, "Computing Layout");
            var fl = new PMCode.layout.SpringForcesLayout(500,10,10);
            var i= new InferredTPA(res);
            i.CreateLayout(false);
            fl.CalculateLayout(i);
    
            EscribeVerbosity(1, "Creating Model");
            res.Name = m.CorpusId;
            i.CalculaStats();
            // The model is filled from a fresh InferredTPA of res together with the log m, after
            // the name has been set to the corpus id.
            model.ConvertFromInferredTPA(new InferredTPA(res),m);

            // Basic maps are computed on the finished model, so this must follow
            // ConvertFromInferredTPA.
            if (ComputeMaps)
            {
                ColouredTPAElementTools t=new ColouredTPAElementTools();
                t.ComputeBasicMaps(model,sl);
            }
            sl.Stop(Translations.PALIAAlgorithm_FinProcessMining);
            return model;
        }
    }
}
