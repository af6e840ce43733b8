using System;
using System.Collections.Generic;

namespace Telvatia.Portable.Choreography.Message.Credentials
{
	public class StaticCredentialManager : BasicCredentialManager
	{
		private Dictionary<string, UserPermissions> creds = new Dictionary<string, UserPermissions>()
		{
			{"admin",new UserPermissions(){Login="admin",Password="<ADMIN_PASSWORD>",permissions="*"}},
			{"mosaic",new UserPermissions(){Login="mosaic",Password="<MOSAIC_PASSWORD>",permissions="processminer.mosaic"}},
			{"tsb",new UserPermissions(){Login="tsb",Password="<TSB_PASSWORD>",permissions="processminer.sphera;processminer.spheradebug"}}
		};

		public class UserPermissions
		{
			public string Login;
			public string Password;
			public string permissions;
		}

		public override bool IsAutenticated(string login, string password)
		{
			return (creds.ContainsKey(login) && creds[login].Password.Equals(password));
		}

		public override string getUserPermisions(string login)
		{
			if (creds.ContainsKey(login))
			{
				return creds[login].permissions;
			}
			return null;
				
		}
	}
}
