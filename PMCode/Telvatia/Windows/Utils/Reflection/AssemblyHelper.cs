using System;
using System.Reflection;

namespace Telvatia.Windows.Utils.Reflection
{
    public class AssemblyHelper
    {
        public static Assembly LoadAssemblyfromfile(string file)
        {
            return Assembly.LoadFrom(@file);
        }
        public static AssemblyName getFullNamefromdll(string file)
        {
            return AssemblyName.GetAssemblyName(file);
        }

        public static bool IsLoaded(string fullname)
        {
            foreach (var ass in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (ass.FullName.Equals(fullname))
                {
		return true;
		}
            }
            return false;
        }
    }
}
