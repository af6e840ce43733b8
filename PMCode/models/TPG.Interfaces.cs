using System;
using System.Collections.Generic;
using PMCode.log;

namespace PMCode.models
{
    /// <summary>
    /// Key-based metadata store attached to a model.
    /// </summary>
    public interface IMetaDataContent
    {
        object get(string id);
        /// <summary>
        /// Typed read of the same entry as get(id).
        /// </summary>
        T get<T>(string id);
        void set(string id, object o);
    }

    /// <summary>
    /// Structural process model built from TPATemplate nodes and transitions, with layout positions
    /// keyed by node id.
    /// </summary>
    public interface iTPAModel : IMetaDataContent
    {
        string Name { get; set; }

        void ClearPositions();

        bool hasPosition(Guid id);

        bool DeletePosition(Guid id);

        /// <summary>
        /// Layout point of a node; hasPosition tells whether one is stored.
        /// </summary>
        Telvatia.Utils.Geometry.Punto getPositionbyIdNode(Guid id);

        void setPosition(Guid id, Telvatia.Utils.Geometry.Punto val);

        tpa.TPATemplate getTPATemplate();

        tpa.InferredTPA GetInferredTPA();

        /// <summary>
        /// Convierte un TPA inferido a una Model estructural
        /// </summary>
        void ConvertFromInferredTPA(tpa.InferredTPA tpa, IPMLog log);

        /// <summary>
        /// Añade un nodo al TPG
        /// </summary>
        void AddNode(tpa.TPATemplate.Node n);
        /// <summary>
        /// Borra un nodo del TPG
        /// </summary>
        bool DeleteNode(tpa.TPATemplate.Node n);
        /// <summary>
        /// Añade una transición
        /// </summary>
        void AddNodeTransition(tpa.TPATemplate.NodeTransition t);
        /// <summary>
        /// Borra una transición
        /// </summary>
        bool DeleteNodeTransition(tpa.TPATemplate.NodeTransition t);

        IEnumerable<tpa.TPATemplate.Node> IterateNodes();
        IEnumerable<tpa.TPATemplate.NodeTransition> IterateNodeTransitions();

        /// <summary>
        /// Events recorded for the node or transition with this id in the associated log.
        /// </summary>
        IEnumerable<PMEventReference> getNodesExecutions(Guid id);
        IEnumerable<PMEventReference> getTransitionsExecutions(Guid id);

        IPMLog getAssociatedLog();

        /// <summary>
        /// Sets the log that getAssociatedLog returns and that executions refer to.
        /// </summary>
        void AssignLog(IPMLog log);
    }
}

namespace PMCode.models.tpa
{
    /// <summary>
    /// Same model contract as iTPAModel but over TPANode and TPANodeTransition directly.
    /// </summary>
    public interface ITPA : IMetaDataContent
    {
        /// <summary>
        /// Nodes where execution of the model begins.
        /// </summary>
        IEnumerable<PMCode.models.tpa.TPANode> getStartingNodes();

        string Name { get; set; }

        void ClearPositions();

        bool hasPosition(Guid id);

        bool DeletePosition(Guid id);

        Telvatia.Utils.Geometry.Punto getPositionbyIdNode(Guid id);

        void setPosition(Guid id, Telvatia.Utils.Geometry.Punto val);

        TPATemplate getTPATemplate();

        /// <summary>
        /// Añade un nodo nuevo sobre el nuevo modelo
        /// </summary>
        void AddNode(TPANode n);
        /// <summary>
        /// Borra un nodo del modelo
        /// </summary>
        bool DeleteNode(TPANode n);
        /// <summary>
        /// Añade una transición al modelo
        /// </summary>
        void AddNodeTransition(TPANodeTransition t);
        /// <summary>
        /// Borra una transición del modelo
        /// </summary>
        bool DeleteNodeTransition(TPANodeTransition t);

        IEnumerable<TPANode> IterateNodes();
        IEnumerable<TPANodeTransition> IterateNodeTransitions();

        IEnumerable<PMEventReference> getNodesExecutions(Guid id);
        IEnumerable<PMEventReference> getTransitionsExecutions(Guid id);

        IPMLog getAssociatedLog();

        void AssignLog(IPMLog log);
    }
}
