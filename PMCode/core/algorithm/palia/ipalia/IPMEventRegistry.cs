using System;

namespace PMCode.core.algorithm.palia.ipalia
{
    /// <summary>
    /// Interfaz para registrar Eventos que ocurrieron en una transición
    /// </summary>
    public interface IPMEventRegistry
    {
        /// <summary>
        /// Obtiene los eventos que se generaron en esa transición
        /// </summary>
        PMEventPointerCollection getEvents(Guid id);
        /// <summary>
        /// Setea los eventos de una transición
        /// </summary>
        void setEvents(Guid id, PMEventPointerCollection ev);
        /// <summary>
        /// Apéndice los eventos a los ya existentes de la transición
        /// </summary>
        void appendEvents(Guid id, PMEventPointerCollection ev);

        /// <summary>
        /// Limpia los eventos de una transición
        /// </summary>
        void ClearEvents(Guid id);

        /// <summary>
        /// Merges the events registered for From into those of To, used when two transitions are
        /// fused.
        /// </summary>
        void FuseEvents(Guid From, Guid To);
    }  

    /// <summary>
    /// Same contract as IPMEventRegistry but storing transitions instead of events per id.
    /// </summary>
    public interface IPMTransitionRegistry
    {
        /// <summary>
        /// Obtiene las transiciones que se generaron en esa transición
        /// </summary>
        PMTransitionPointerCollection getTransitions(Guid id);
        /// <summary>
        /// Setea los transiciones de una transición
        /// </summary>
        void setTransitions(Guid id, PMTransitionPointerCollection ev);
        /// <summary>
        /// Apéndices las transiciones a las ya existentes de la transición
        /// </summary>
        void appendTransitions(Guid id, PMTransitionPointerCollection ev);

        /// <summary>
        /// Limpia las transiciones de una transición
        /// </summary>
        void ClearTransitions(Guid id);

        /// <summary>
        /// Merges the transitions of From into those of To.
        /// </summary>
        void FuseTransitions(Guid From, Guid To);
    }
}
