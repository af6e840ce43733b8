/*
 * Contract for a named, described action that runs with no arguments.
 */
namespace telvatia.pmapp.services.actions
{
    public interface IActionService
    {
        string Name { get; set; }
        string Description { get; set; }
        void  Run();
    }
}
