namespace PMCode.algorithm.PALIA.core
{
    /// <summary>
    /// Stages of the PALIA inference reported through PALIAInferenceEvent, listed in the order the
    /// messages are named.
    /// </summary>
    public enum TipoInferencia
    {
        /// <summary>
        /// El comienzo de una muestra con la construcción del árbol de akcepción
        /// </summary>
        MuestraArbolAceptor, 
        /// <summary>
        /// Solo los mensajes del árbol de aceptación
        /// </summary>
        ArbolAceptor, 
        /// <summary>
        /// El mensaje del Merge en profundidad
        /// </summary>
        MergeParalelo,
        /// <summary>
        /// El mensaje del merge de aridad superior
        /// </summary>
        OnwardMerge,
        /// <summary>
        /// El mensaje del borrado de transiciones repetidas
        /// </summary>
        EliminaTransicionRepetida,
        /// <summary>
        /// El mensaje del borrado de estados inutiles
        /// </summary>
        EliminaEstadosInutiles,
        /// <summary>
        /// El mensaje de generación del resultado final
        /// </summary>
        ResultadoFinal
    }
    /// <summary>
    /// Progress sink for the inference, covering text messages and a progress bar.
    /// </summary>
    public interface IVerbosity
    {
        /// <summary>
        /// ind is an indentation or level supplied with each message.
        /// </summary>
        void EscribeVerbosity(int ind, string msg);
        /// <summary>
        /// Un nuevo evento se manifenista en la ejecución del algoritmo
        /// </summary>
        void WriteNewEvent(string msg);
        /// <summary>
        /// La granularidad con la que informar
        /// </summary>
        void SetGranularity(long g);
        /// <summary>
        /// Reinicia un valor en una barra de progreso
        /// </summary>
        void RestartValue(long idx, long max);
    }
    /// <summary>
    /// Signature matches IVerbosity.EscribeVerbosity so either can carry the same messages.
    /// </summary>
    public delegate void PALIAVerbosityEvent(int ind, string msg);

    /// <summary>
    /// Raised with the template at the stage given by tipo.
    /// </summary>
    public delegate void PALIAInferenceEvent(PMCode.models.tpa.TPATemplate isc, TipoInferencia tipo);    
    public delegate void PALIADEBUGEvent(PMCode.models.tpa.TPATemplate isc);
}
