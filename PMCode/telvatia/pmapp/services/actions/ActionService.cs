/*
 * Wraps a named delegate as a choreography service, so calling Run executes the action supplied at
 * construction.
 */
using Telvatia.Portable.Choreography;
using System;

namespace telvatia.pmapp.services.actions
{
    public class ActionService : BasicService, IActionService
    {
        public string Name { get; set; }
        public string Description { get; set; }

        public Action act = new Action(() => { });

        public ActionService(string _name, Action a)
        {
            Name = _name;
            act = a;
        }

        public virtual void Run()
        {
            act();
        }
    }
}
