/*
 * Drops repeated messages by remembering the IDs of the last MAXCOLA new messages. The dictionary
 * answers the lookups and the list keeps arrival order for eviction.
 */
using Telvatia.Portable.Choreography.Message;
using System;
using System.Collections.Generic;

namespace Telvatia.Portable.Choreography.MessageFIlters
{
	public class FiltroRepeticion
	{
		public static int MAXCOLA = 100;
		private List<string> lista=new List<string>();
		private Dictionary<string, DateTime> dic=new Dictionary<string,DateTime>();

		public bool MensajeRecibidoValido(XFIPAMSG msg)
		{
			try
			{
				lock (lista)
				{
					if (!dic.ContainsKey(msg.IdMensaje))
					{
						dic.Add(msg.IdMensaje,DateTime.Now);
						lista.Add(msg.IdMensaje);
						// With MAXCOLA at 100, the 101st new ID evicts the oldest one, and that
						// evicted ID would then pass again.
						if (lista.Count > MAXCOLA)
						{
							dic.Remove(lista[0]);
							lista.RemoveAt(0);
						}
						return true;
					}
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
