namespace Telvatia.Portable.Choreography.Message.Credentials
{
	public abstract class BasicCredentialManager : ICredentialManager
	{
		public abstract bool IsAutenticated(string login,string password);

		public abstract string getUserPermisions(string login);
		

		public bool EvaluateCredential(string ResourceID, string login, string password)
		{
			if (IsAutenticated(login, password))
			{
				string permisos = getUserPermisions(login);
				return ChoreographerAddressValidator.ValidaIdentificadorMulticast(permisos, ResourceID)
					&& DentroDePermisos(permisos, ResourceID);
			}
			else
				return false;
		}

		/// <summary>
		/// Unlike the address match, which goes both ways, a permission covers only a resource that
		/// has at least its segments, each equal to the permission's or under a "*" of it.
		/// </summary>
		private static bool DentroDePermisos(string permisos, string ResourceID)
		{
			string[] recurso = ResourceID.Split('.');
			foreach (string permiso in permisos.Split(new[] { ";" }, System.StringSplitOptions.RemoveEmptyEntries))
			{
				string[] pats = permiso.Split('.');
				bool cubre = pats.Length <= recurso.Length;
				for (int i = 0; cubre && i < pats.Length; i++)
					cubre = pats[i] == "*" || pats[i] == recurso[i];
				if (cubre)
					return true;
			}
			return false;
		}


	}
}
