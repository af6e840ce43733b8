using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace PMCode.log
{
    /// <summary>
    /// Base Taxonomized and conventional sortable events ready for its use in tasks
    /// 
    /// This is the base object to use in algoriths and miners. Others events may be created by inheritance but they must be able to convert in a PMTrace for its use in miners.
    /// </summary>
    [Serializable]
    public class PMTrace : PMObject
    {
        public string SampleId { get; set; }

        [CloneProtected]
        public virtual List<PMEvent> Events { get; set; } = new List<PMEvent>();

        public string Description { get; set; }

        /// <summary>
        /// Obtienen una actividad que que va a agruparse con la actividad dada por coincidencia de descripcion y tiempo de comienzo
        /// </summary>
        public PMEvent getGroupableEvent(PMEvent ev)
        {
            for (int i = 0; i < Events.Count; i++)
            {
                if ((Events[i].ActivityName == ev.ActivityName) && (Events[i].Start == ev.Start))
                {
                    return Events[i];
                }

                if (Events[i].Start > ev.Start)
                {
                    return null;
                }
            }

            return null;
        }


        /// <summary>
        /// Insert a PMEvent into a collection based in the Start property in the event.
        /// </summary>
        public void InsertByStartTime(PMEvent act)
        {
            for (int i = 0; i < Events.Count; i++)
            {
                if (Events[i].Start > act.Start)
                {
                    Insert(act, i);
                    return;
                }
            }
            Append(act);
        }

        /// <summary>
        /// Insert an event into a specific position
        /// </summary>
        /// <param name="act"></param>
        /// <param name="val"></param>
        public void Insert(PMEvent act, int val)
        {
            Events.Insert(val, act);
        }
        /// <summary>
        /// Insert an event into the first position of the log
        /// </summary>
        /// <param name="act"></param>
        public void Prepend(PMEvent act)
        {
            Events.Insert(0, act);
        }
        /// <summary>
        /// Insert an event into the last position of the log
        /// </summary>
        /// <param name="act"></param>
        public void Append(PMEvent act)
        {
            this.Events.Add(act);
        }

        /// <summary>
        /// Display a simple String version of this trace
        /// </summary>
        /// <returns></returns>
        public override string ToString()
        {
            var acts = Events.Select(a => a.ActivityName).ToArray();
            return "[" + string.Join(" ", acts) + "]";
        }

        /// <summary>
        /// Display a string with all activities and its times
        /// </summary>
        /// <returns></returns>
        public string ToTimeString()
        {
            var acts = Events.Select(a => a.Start.ToString() + ": " + a.ActivityName).ToArray();
            return string.Join("\n", acts);
        }
    }
}
