/*
 * Abstract event registry keyed by Guid, with fusing built on its four storage operations.
 */
using PMCode.log;
using System;

namespace PMCode.core.algorithm.palia.ipalia
{
    public abstract class PMEventRegistry : IPMEventRegistry
    {
        public abstract void appendEvents(Guid id, PMEventPointerCollection ev);

        public abstract void ClearEvents(Guid id);

        public abstract PMEventPointerCollection getEvents(Guid id);

        public abstract void setEvents(Guid id, PMEventPointerCollection ev);

        public virtual void FuseEvents(Guid From, Guid To)
        {
            // Appending must come before clearing; the reverse order would discard From's events.
            appendEvents(To, getEvents(From));
            ClearEvents(From);
        }
    }
}
