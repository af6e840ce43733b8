using PMCode.algorithm.ErrorCorrecting.ECPMLog;

using System.Collections.Generic;
using PMCode.log;
using System.Runtime.CompilerServices;

namespace PMCode.algorithm.ErrorCorrecting.ECPMLog
{    
    /// <summary>
    /// Iterador por muestreo para los posibles análisis de errores en una traza
    /// </summary>
    public interface IPMLogCorrectingIterator
    {        
        /// <summary>
        /// Obtiene una serie de posibles correcciones a una traza dada una muestra de ejecución
        /// </summary>
        /// <param name="pms">Traza a corregir</param>
        /// <param name="AcceptedPath">Índice de la muestra especificado</param>
        /// <param name="correctionwindowLow">Ventana de corrección baja</param>
        /// <param name="correctionwindowHigh">Ventana de corrección alta</param>
        List<PMLogCorrectingAction> getPosibleCorrectionsFromSample(PMTrace pms, int AcceptedPath, int correctionwindowLow = 0, int correctionwindowHigh = 0);
    }
}
