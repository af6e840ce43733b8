/*
 * Hosts a LogViewSingle as the content of a visual panel and exposes its MINVERBO threshold as
 * MinVerbo.
 */
using PMCode.log;
using PMCode.utils.logwiew;
using telvatia.pmapp.core;
using Telvatia.Portable.Choreography;

namespace telvatia.pmapp.services.utils
{
    public class LogViewService : VisualPanelService
    {
        public int MinVerbo { get => lw.MINVERBO; set => lw.MINVERBO = value; }

        private LogViewSingle lw = new LogViewSingle();
        public LogViewService():base()
        {
            Content = lw;
        }

    }
}
