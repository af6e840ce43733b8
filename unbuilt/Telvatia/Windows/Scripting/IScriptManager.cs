/*
 * Contract for loading a class from a file, either untyped or cast to a reference type.
 */
using System;

namespace Telvatia.Windows.Scripting
{
    public interface IScriptManager
    {
        T LoadClass<T>(String file, string name = null) where T : class;
        object LoadClass(string file, string name = null);
    }
}
