/*
 * Authenticates against a fixed table of three logins. Each login has a ";"-separated permission
 * list that BasicCredentialManager.EvaluateCredential matches against resource IDs. The table,
 * settings lookups included, is built as each instance is constructed.
 */
using System;
using System.Collections.Generic;
using System.Configuration;

namespace Telvatia.Portable.Choreography.Message.Credentials
{
	/// <summary>
	/// Fixed logins and permissions; each password is the application setting "password." + login,
	/// and a login with no such setting is refused.
	/// </summary>
	public class StaticCredentialManager : BasicCredentialManager
	{
		/// <summary>
		/// A permission of "*" covers any resource ID, because in DentroDePermisos its single "*"
		/// segment matches the first segment of every ID.
		/// </summary>
		private Dictionary<string, UserPermissions> creds = new Dictionary<string, UserPermissions>()
		{
			{"admin",new UserPermissions(){Login="admin",Password=ConfigurationManager.AppSettings["password.admin"],permissions="*"}},
			{"mosaic",new UserPermissions(){Login="mosaic",Password=ConfigurationManager.AppSettings["password.mosaic"],permissions="processminer.mosaic"}},
			{"tsb",new UserPermissions(){Login="tsb",Password=ConfigurationManager.AppSettings["password.tsb"],permissions="processminer.sphera;processminer.spheradebug"}}
		};

		public class UserPermissions
		{
			public string Login;
			public string Password;
			public string permissions;
		}

		public override bool IsAutenticated(string login, string password)
		{
			// A null stored password never matches, and the comparison is case-sensitive.
			return (creds.ContainsKey(login) && creds[login].Password != null && creds[login].Password.Equals(password));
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
