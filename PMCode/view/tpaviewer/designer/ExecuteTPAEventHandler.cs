/*
 * Delegate signature for handlers notified with a single TPAInstance.
 */
using telvatia.choreography.tpa.TPAEngine;

namespace PMCode.view.tpaviewer.designer
{
    public delegate void ExecuteTPAEventHandler(TPAInstance tpa);
}
