/*
 * Base script loader: subclasses turn a file into an object, and the generic overload casts it,
 * returning null when the type does not match.
 */
namespace Telvatia.Windows.Scripting
{
    public abstract class ScriptManager : IScriptManager
    {
        public abstract object LoadClass(string file, string name = null);
        public virtual T LoadClass<T>(string file, string name = null)where T : class 
        {
            return LoadClass(file, name) as T;
        }
    }
}
