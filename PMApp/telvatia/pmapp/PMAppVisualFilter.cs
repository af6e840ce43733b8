/*
 * Base for filter plug-ins: Run turns one log into zero or more logs, and ProcessLog applies Run
 * to each input log and joins the results in order, or returns the input unchanged while the
 * filter is disabled.
 */
using PMCode.log;
using PMCode.view.tpa;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.GUI;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils;
using System.Collections.Generic;
using System.Linq;
using PMCode.view.tpa.render;
using System.Collections;
using PMCode.models;

namespace telvatia.pmapp
{
    public abstract class PMAppVisualFilter : PMAppVisualService, IPMAppVisualFilter
    {


        public abstract IEnumerable<IPMLog> Run(IPMLog log);
        public string NameControl { get; set; }

        /// <summary>
        /// Stored as text and parsed on every read; the setter writes "True" or "False", which
        /// parsing accepts alongside the initial lower-case value.
        /// </summary>
        private string Enabled_Filter = "true";
        public bool EnabledFilter
        {
            get
            {
                return bool.Parse(Enabled_Filter);
            }
            set
            {
                Enabled_Filter = value.ToString();
            }
        }

        [PublicMethod]
        public virtual IEnumerable<IPMLog> ProcessLog(IEnumerable<IPMLog> logs)
        {
            if (EnabledFilter)
            {
                // E.g. three logs for which Run yields two, none and one give three logs out, in
                // input order.
                List<IPMLog> res = new List<IPMLog>();
                foreach (var l in logs)
                {
                    res.AddRange(Run(l));
                }
                // An enabled filter returns a new array, while a disabled one returns the very
                // sequence it was given.
                return res.ToArray();
            }
            return logs;
        }
    }
}
