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
				return ChoreographerAddressValidator.ValidaIdentificadorMulticast(getUserPermisions(login), ResourceID);
			}
			else
				return false;
		}


	}
}
