/*
 * Contract for loading a class from a file, optionally by name.
 */
namespace Telvatia.Utils.Reflection
{
    public interface IScriptManager
    {
        T LoadClass<T>(string file, string name = null) where T : class;
        object LoadClass(string file, string name = null);
        
    }
}
