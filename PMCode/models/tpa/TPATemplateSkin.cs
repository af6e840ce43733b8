/*
 * Wraps a TPATemplate so that the template's name and its lists of nodes, node transitions, states
 * and transitions can be read and replaced through properties that forward to the wrapped object.
 */
using System.Collections.Generic;
using Telvatia.Utils.ThreadSaver;

namespace PMCode.models.tpa
{
    public class TPATemplateSkin : ITPAModelSkin
    {
        public TPATemplate data;


        public string Name
        {
            get
            {
                return data.Name;
            }
            set
            {
                data.Name = value;
            }
        }

        public List<TPATemplate.Node> Nodes
        {
            get
            {
                // Nodes are read through getNodes, while the other lists are read from the
                // template's properties directly.
                return data.getNodes();
            }
            set
            {
                data.Nodes = value;
            }
        }

        public List<TPATemplate.NodeTransition> NodeTransitions
        {
            get
            {
                return data.NodeTransitions;
            }
            set
            {
                data.NodeTransitions = value;
            }
        }

        /// <summary>
        /// A null argument gets a new empty template, so data is set to a template after
        /// construction.
        /// </summary>
        public TPATemplateSkin(TPATemplate tpa = null)
        {
            if (tpa == null) this.data = new TPATemplate();
            else this.data = tpa;
        }

        public List<TPATemplate.State> States
        {
            get
            {
                return data.States;
            }
            set
            {
                data.States = value;
            }
        }

        public List<TPATemplate.Transition> Transitions
        {
            get
            {
                return data.Transitions;
            }
            set
            {
                data.Transitions = value;
            }
        }
    }
}
