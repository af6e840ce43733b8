/*
 * Lazily fetches and caches one proxy addressed to every service compatible with T; while the
 * lookup returns null, each read of Proxy tries again.
 */
namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class MulticastProxy<T>
    {
        T _single;
        public T Proxy
        {
            get
            {
                if (_single == null)
                {
                    _single = Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy.getMulticastProxy<T>(_local);
                }
                return _single;
            }
        }

        bool _local = false;

        public MulticastProxy(bool local = false)
        {
            _local = local;
        }
    }
}
