/*
 * Contract for loading a class from a script file, with ScriptManager deriving the typed overload
 * from the untyped abstract one.
 */
using System;

namespace Telvatia.Windows.Utils.Reflection
{
    public interface IScriptManager
    {
        T LoadClass<T>(String file, string name = null) where T : class;
        object LoadClass(string file, string name = null);
    }

    public abstract class ScriptManager : IScriptManager
    {


        public abstract object LoadClass(string file, string name = null);
        public virtual T LoadClass<T>(string file, string name = null) where T : class
        {
            // The as cast yields null, not an exception, when the loaded object is not a T.
            return LoadClass(file, name) as T;
        }
    }
}
