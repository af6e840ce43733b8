namespace Telvatia.Utils.ThreadSaver
{
    /// <summary>
    /// A view (skin) over a process model that the storages can save.
    /// </summary>
    public interface ITPAModelSkin
    {
    }
}
