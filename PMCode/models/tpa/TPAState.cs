/*
 * Represents a state of the model as a named group of nodes connected by incoming and outgoing
 * transitions, with its identity kept in the inherited IDObject.
 */
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;

namespace PMCode.models.tpa
{
    public class TPAState : log.PMObject
    {
        public Guid Id
        {
            get
            {
                return IDObject;
            }
            set
            {
                IDObject = value;
            }
        }

        public string Name { get; set; }
        public List<TPANode> StateNodes { get; set; } = new List<TPANode>(); 
        public List<TPATransition> InTransitions { get; set; } = new List<TPATransition>();
        public List<TPATransition> OutTransitions { get; set; } = new List<TPATransition>();

        /// <summary>
        /// A state with no incoming transitions counts as a start; one with neither incoming nor
        /// outgoing transitions is both start and end.
        /// </summary>
        public bool IsStart()
        {
            return InTransitions.Count == 0;
        }

        public bool IsEnd()
        {
            return OutTransitions.Count == 0;
        }
        public TPAState()
        {

        }

    }
}
