/*
 * Lets a subscriber be handed an XFIPAMSG through a single Notify call.
 */
using Telvatia.Portable.Choreography.Message;

namespace Telvatia.Portable.Choreography
{
	public interface IChoreographyDispatcherSubscriber
	{
		void Notify(XFIPAMSG msg);
	}
}
