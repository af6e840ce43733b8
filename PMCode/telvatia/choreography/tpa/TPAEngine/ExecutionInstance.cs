/*
 * Represents a running copy of a TPA template: which state it is in, which transitions lead out of
 * that state, and a dictionary of variables read and written through the data repository
 * interface. The current state is stored only as an id and resolved against data on each access,
 * so CurrentState and AvailableTransitions follow the latest state list. InitializeFromTPATemplate
 * builds an instance from a template, and RecalculateStates rebuilds the states while keeping the
 * instance on the same set of nodes. InstanceNode wraps a template node with typed views of its
 * actions, preconditions and postconditions read from the node's metadata.
 */
using Newtonsoft.Json;
using PMCode.models.tpa;
using Telvatia.Portable.Choreography.Serializator.XSDType.json;
using Telvatia.Utils;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using ValdeLio.Windows.Workflow.TPAEngine.Actions;

namespace telvatia.choreography.tpa.TPAEngine
{
    public class NodeActionsAttribute : MetaDataAttribute<List<TPAAction>>
    {
        public NodeActionsAttribute(MetaDataCollection md) : base(md) { }
    }

    public class PreconditionsAttribute : MetaDataAttribute<List<TPATemplate.Variable>>
    {
        public PreconditionsAttribute(MetaDataCollection md) : base(md) { }
    }

    public class PostconditionsAttribute : MetaDataAttribute<List<TPATemplate.Variable>>
    {
        public PostconditionsAttribute(MetaDataCollection md) : base(md) { }
    }

    public class InstanceNode
    {
        public NodeActionsAttribute NodeActions;
        public PreconditionsAttribute Preconditions;
        public PostconditionsAttribute Postconditions;


        public TPATemplate.Node data;

        public InstanceNode(TPATemplate.Node n)
        {
            data = n;
            // All three views are built over the same metadata collection of the node.
            NodeActions = new NodeActionsAttribute(n.Metadata);
            Preconditions = new PreconditionsAttribute(n.Metadata);
            Postconditions = new PostconditionsAttribute(n.Metadata);
        }
    }

    /// <summary>
    /// Choreography Instance, is an execution of a template
    /// </summary>
    public class TPAInstance : TPATemplateGUI, IDataRepository
    {

        /// <summary>
        /// Is this instance finished?
        /// </summary>
        [DataMember]
        public bool Finished = false;

        /// <summary>
        /// The current state of the instance
        /// </summary>
        [DataMember]
        public Guid CurrentStateId;

        [DataMember]
        public Guid InstanceID;

        [DataMember]
        public new TPATemplate.State CurrentState
        {
            get
            {
                return data.FindStatebyId(CurrentStateId);
            }
        }


        public List<TPATemplate.Transition> AvailableTransitions
        {
            get
            {
                return data.getTransitionsFromSourceState(CurrentState);
            }
        }

        /// <summary>
        /// Local variable scope
        /// </summary>
        [DataMember]
        [JsonConverter(typeof(ObjectDictionaryJsonConverter2))]
        public Dictionary<string, object> ExecutionData = new Dictionary<string, object>();


        public TPAInstance() : base(new TPATemplate()) { }

        public TPAInstance(TPATemplate tpa): base(tpa)
        {
            
        }

        public bool IsNodeActive(Guid node)
        {
            // Linear scan over the node ids of the current state.
            foreach (Guid n in CurrentState.StateNodes)
            {
                if (n == node) return true;
            }
            return false;
        }

        public static TPAInstance InitializeFromTPATemplate(TPATemplate template)
        {
            // Serializing the template to JSON and reading it back as a TPAInstance yields a
            // separate object carrying the template's content.
            TPAInstance result = Newtonsoft.Json.JsonConvert.DeserializeObject<TPAInstance>(template.ToJson());
            result.InstanceID = Guid.NewGuid();
            // With no states, CurrentStateId keeps its default value, so no state is current.
            if (result.States.Count>0)
            {
                result.CurrentStateId = result.States[0].Id;
            }

            return result;
        }

        public void RecalculateStates()
        {
            // The current state's nodes are captured before the lists are cleared, because
            // afterwards the old state can no longer be found; the rebuilt state with the same
            // nodes then becomes current.
            List<TPATemplate.Node> l = CurrentState.getStateNodes(data);
            this.States.Clear();
            this.Transitions.Clear();            
            data.CreateStates();
            CurrentStateId = data.FindStatebyNodes(l).Id;
        }

        #region IDataContainer
        /// <summary>
		/// Get Variable.
		/// </summary>
		public object getData(string name)
        {
            // Unknown names yield an empty string rather than null.
            if (ExecutionData.ContainsKey(name))
            {
                return ExecutionData[name];
            }
            else
                return "";
        }

        /// <summary>
		/// Set Variable.
		/// </summary>
		public void setData(string name, object val)
        {
            // Passing null removes the variable, so a later getData for that name returns an empty
            // string.
            if (val != null)
                ExecutionData[name] = val;
            else 
            {
                if (ExecutionData.ContainsKey(name))
                {
                    ExecutionData.Remove(name);
                }
            }
        }


        #endregion
    }



    

}
