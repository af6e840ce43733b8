/*
 * Checks choreographer addresses, which are dot-separated segments of letters, digits, "_", "-" or
 * a lone "*", and several of which can be joined with ";". The multicast checks split both sides
 * on ";" and succeed on the first pair that matches. Single matching compares segment by segment,
 * and a "*" on either side matches anything.
 */
using System;
using System.Text.RegularExpressions;

namespace Telvatia.Portable.Choreography.Message
{
	public class ChoreographerAddressValidator
	{
		public const string IDALL = "*";

		public const string IDBroadcast = "*";

		private const string IDExpresion = "^((\\*|[A-Za-z0-9_\\-]+)\\.)*(\\*|[A-Za-z0-9_\\-]+)$";

		/// <summary>
		/// Returns true when any ";"-separated part is a valid address; an empty string has no
		/// parts and gives false.
		/// </summary>
		public static bool ValidaIdentificadorMulticast(string Id)
		{
			string[] ids = Id.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

			foreach(string _id in ids)
			{
				if (ValidaIdentificadorUnico(_id))
					return true;
			}

			return false;
		}

		public static bool ValidaIdentificadorMulticast(string patron,string Id)
		{
			string[] pats = patron.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
			string[] ids = Id.Split(new[] { ";" }, StringSplitOptions.RemoveEmptyEntries);

			foreach (string pat in pats)
			{
				foreach (string _id in ids)
				{
					if (ValidaIdentificadorUnico(pat , _id))
						return true;
				}
			}

			return false;
		}

		public static bool ValidaIdentificadorUnico(string Id)
		{
			Regex rg = new Regex(IDExpresion);

			return rg.IsMatch(Id);
		}

		public static bool ValidaIdentificadorUnico(string patron, string Id)
		{
			if (ValidaIdentificadorUnico(patron) && ValidaIdentificadorUnico(Id))
			{
				string[] pats = patron.Split('.');
				string[] idsdividido = Id.Split('.');

				// Only the shorter side's segments are compared, so "a.*" matches "a.b.c" and
				// "a.b.c" matches "a.b", while "a.x" fails against "a.b".
				for (int i = 0; i < pats.Length; i++)
				{
					if(idsdividido.Length > i)
					{
						if (pats[i] != "*" && idsdividido[i] != "*" && pats[i] != idsdividido[i])
							return false;
					}
					else
					{
						return true;
					}
				}

				return true;
			}
			else
			{
				// Logs whichever side is invalid, the pattern taking precedence, and refuses the
				// match.
				string idError = Id;
				if (!ValidaIdentificadorUnico(patron))
				{
					idError = patron;
				}
				Choreographer.SendErrorMessage(0,"ERROR: Identificador de coreografo con caracteres no validos: " + idError);
				return false;
			}
		}
	}
}
