/*
 * Holds static events for inference and debug notifications, with helpers that raise them only
 * when a handler is attached; each instance also builds the tree, parallel merge and onward merge
 * stages on the shared log sl.
 */
using PMCode.algorithm.PALIA.core;
using PMCode.core.localizations;
using PMCode.log;
using PMCode.models.tpa;

namespace PMCode.algorithm.PALIA.core
{
    public class PALIAAlgorithm : VerbosityAlgorithm
    {
        public static PALIAVerbosityEvent OnPALIAVerbosity;
        public static PALIAInferenceEvent OnPALIAInference;
        public static PALIADEBUGEvent OnPALIADebug;

        ArbolAceptorParalelo arbol;
        MergeParalelo Merge;
        OnwardMerge OMerge;

        public static void NotifyInference(TPATemplate isc, TipoInferencia tipo)
        {
            OnPALIAInference?.Invoke(isc, tipo);
        }
        public PALIAAlgorithm() : base()
        {
            arbol = new ArbolAceptorParalelo(sl);
            Merge = new MergeParalelo(sl);
            OMerge = new OnwardMerge(sl);
        }

        public static bool EnableLog = false;

        public static void DibujaDebug(TPATemplate isc)
        {
            if (OnPALIADebug != null)
                OnPALIADebug(isc);
        }

    }
}
