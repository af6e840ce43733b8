/*
 * Relays log messages to whoever subscribes to OnMensajeAppRecibido, either through the shared
 * static LogBase or through any instance.
 */
using System;

namespace Telvatia.Portable.Utils
{
	public class LogApp
	{
		public static LogApp LogBase = new LogApp();

		/// <summary>
		/// Raises the event on LogBase directly, so the Tiempo timestamp is never added on this
		/// path.
		/// </summary>
		public static void PropagarMensajeAppDefault(int Nivel, string Mensaje)
		{
			if (LogBase.OnMensajeAppRecibido != null)
			{
				LogBase.OnMensajeAppRecibido(Nivel, Mensaje);
			}
		}

		public bool Tiempo = true;
		public event MensajeLog OnMensajeAppRecibido;

		/// <summary>
		/// Returns false when nobody is subscribed; otherwise it prefixes the local time when
		/// Tiempo is set.
		/// </summary>
		public bool PropagarMensajeApp(int Nivel, string Mensaje)
		{
			if (OnMensajeAppRecibido != null)
			{
				if (Tiempo)
					Mensaje = DateTime.Now.ToString() + " " + Mensaje;
				OnMensajeAppRecibido(Nivel, Mensaje);
				return true;
			}
			else
				return false;
		}
	}
}
