using System;
using System.Linq;
using System.Reflection;

namespace System.Adaptation
{
    /// <summary>
    /// Busca la implementacion de un tipo abstracto por convencion de nombres (IFoo -> Foo), en el
    /// ensamblado del tipo y en los ensamblados de plataforma "&lt;ensamblado&gt;.&lt;plataforma&gt;".
    /// </summary>
    internal class ProbingAdapterResolver : IAdapterResolver
    {
        private readonly string[] platformNames;

        public ProbingAdapterResolver(params string[] platformNames)
        {
            this.platformNames = platformNames;
        }

        public Object Resolve(Type type)
        {
            string name = type.Name.StartsWith("I") ? type.Name.Substring(1) : type.Name;
            string fullName = type.Namespace + "." + name;
            AssemblyName baseName = type.Assembly.GetName();

            foreach (Assembly a in new[] { type.Assembly }.Concat(platformNames.Select(p => TryLoad(baseName.Name + "." + p)).Where(a => a != null)))
            {
                Type impl = a.GetType(fullName);
                if (impl != null && type.IsAssignableFrom(impl) && !impl.IsAbstract)
                    return Activator.CreateInstance(impl);
            }
            return null;
        }

        private static Assembly TryLoad(string name)
        {
            try
            {
                return Assembly.Load(new AssemblyName(name));
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
