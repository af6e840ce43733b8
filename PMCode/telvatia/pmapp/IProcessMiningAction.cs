/*
 * Contract for a process-mining action run with no arguments.
 */
namespace telvatia.pmapp
{
    public interface IProcessMiningAction
    {
        void Run();
    }
}
