/*
 * Contract for reading and writing objects by name in some store.
 */
namespace Telvatia.Portable.Utils
{
    public interface IDataRepository
    {
        object getData(string name);
        void setData(string name, object val);
    }
}
