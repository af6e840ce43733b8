/*
 * The generic LoadClass calls the abstract untyped one and returns null if the result isn't a T.
 */
namespace Telvatia.Utils.Reflection
{
    public abstract class ScriptManager:IScriptManager
    {
        public abstract object LoadClass(string file, string name = null);
        public virtual T LoadClass<T>(string file, string name = null) where T:class
        {
            return LoadClass(file, name) as T;
        }
    }
}
