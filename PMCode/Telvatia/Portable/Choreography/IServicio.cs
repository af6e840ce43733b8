/*
 * Contract for a service: starting and stopping, receiving messages through Notificar with a bool
 * answer, its action ID and descriptor, and an event raised with the sender and a message.
 */
using Telvatia.Portable.Choreography.Message;
using System;

namespace Telvatia.Portable.Choreography
{
	public interface IServicio
	{
		event OnPropagateCommandEvent OnPropagateCommand;

		void Start();
		void Stop();

		bool Notificar(XFIPAMSG msg);

		String getIdentificadorAccion();
		void setIdentificadorAccion(String id);

		ServiceDescriptor getServiceDescription ();

	}

	public delegate void OnPropagateCommandEvent(object sender, XFIPAMSG msg);

}
