/*
 * Declares an object that takes an XFIPAMSG to propagate as a command.
 */
using Telvatia.Portable.Choreography.Message;

namespace Telvatia.Portable.Choreography
{
	public interface IPropagadorMensaje
	{
		void PropagateCommand(XFIPAMSG msg);

	}
}
