using System.Collections.Generic;
using System.Linq;

namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    /// <summary>
    /// Lazily builds one proxy per compatible service on first read and caches the sequence.
    /// </summary>
    public class AllServicesProxy<T>
    {
        IEnumerable<T> _single;
        public IEnumerable<T> Proxy
        {
            get
            {
                if (_single == null)
                {
                    // getAllProxies is an iterator, so the sequence is materialized once and
                    // the same proxies are returned on each enumeration.
                    _single = Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy.getAllProxies<T>(_local).ToList();
                }
                return _single;
            }
        }

        bool _local = false;

        public AllServicesProxy(bool local = false)
        {
            _local = local;
        }
    }
}
