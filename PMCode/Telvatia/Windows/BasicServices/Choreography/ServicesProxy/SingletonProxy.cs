/*
 * Lazily fetches and caches a proxy for the first service compatible with T; a null result is not
 * cached, so the next read of Proxy looks again.
 */
namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class SingletonProxy<T>
    {
        T _single;
        public T Proxy
        {
            get
            {
                if (_single == null)
                {
                    _single = Portable.Choreography.ChoreographerEnvironment.ChoreographyEnvironment.getCurrentEnvironment<StandardChoreographyEnvironment>().ServicesProxy.getSingleProxy<T>(_local);
                }
                return _single;
            }
        }

        bool _local = false;

        public SingletonProxy(bool local = false)
        {
            _local = local;
        }
    }
}
