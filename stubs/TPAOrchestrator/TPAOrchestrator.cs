// Stand-in for the TPA orchestrator that runs the instances the designer executes (its address is
// dotnet.TPAOrchestrator; the engine is not part of this tree). It walks the instance's state space
// from the first state, running the actions of the nodes of each state it enters and taking one of
// the available transitions at random, until a state has none left.
using System;
using System.Linq;
using Telvatia.Portable.Choreography;
using Telvatia.Utils;

namespace telvatia.choreography.tpa.TPAEngine
{
    public class TPAOrchestrator : BasicService
    {
        /// <summary>
        /// Bound on the steps of one run, for models whose loops never reach a final state.
        /// </summary>
        public int MaxSteps = 1000;
        private readonly Random rnd = new Random();

        public void Execute(TPAInstance instance)
        {
            instance.InstanceID = Guid.NewGuid();
            instance.data.CreateStates();
            instance.CurrentStateId = instance.States.First().Id;
            for (int step = 0; step < MaxSteps; step++)
            {
                foreach (var node in instance.CurrentState.getStateNodes(instance.data))
                    foreach (var action in new InstanceNode(node).NodeActions.Value)
                        action.DoAction(node.Id, instance);
                TraceTask.Write(this, "Instance " + instance.InstanceID + ": " + instance.CurrentState.Name);

                var next = instance.AvailableTransitions;
                if (next.Count == 0)
                {
                    instance.Finished = true;
                    return;
                }
                instance.CurrentStateId = next[rnd.Next(next.Count)].End;
            }
        }
    }
}
