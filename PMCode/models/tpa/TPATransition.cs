/*
 * Represents a named transition from a source state to an end state, optionally linked to another
 * transition, with Id stored in the inherited IDObject.
 */
using System;

namespace PMCode.models.tpa
{
    public class TPATransition : log.PMObject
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
        public TPAState Source { get; set; }
        public TPAState End { get; set; }
        public TPATransition AssociatedTransition { get; set; }

        public TPATransition()
        {

        }

    }
}
