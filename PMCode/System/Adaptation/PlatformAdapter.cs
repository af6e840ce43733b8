using System;

namespace System.Adaptation
{
    /// <summary>
    /// Static class that will allow example to check if there is any adapter service
    /// for the current platform and get instances of the requested abstract implementation.
    /// </summary>
    internal static class PlatformAdapter
    {
        /// <summary>
        /// Array with strings that represent all platform ids that have known
        /// adapter assembly names and class implementations.
        /// </summary>
        private static readonly string[] KnownPlatformNames =
        {
            "Desktop",
            "Silverlight",
            "Phone",
            "Store"
        };

        /// <summary>
        /// Current adapter resolver.
        /// </summary>
        private static IAdapterResolver _resolver = new ProbingAdapterResolver(KnownPlatformNames);

        /// <summary>
        /// Resolves an instance of T from the current adapter, or throws a PlatformNotSupportedException.
        /// Returns the instance of T or throws NotSupportedException
        /// </summary>
        public static T Resolve<T>()
        {
            T adapter = (T)_resolver.Resolve(typeof(T));
            if (adapter == null)
                throw new PlatformNotSupportedException(Strings.AdapterNotSupported);
            return adapter;
        }

        /// <summary>
        /// Sets the current adapter resolver.
        /// </summary>
        /// <param name="resolver">IAdapterResolver to which will this adapter delegate.</param>
        internal static void SetResolver(IAdapterResolver resolver)
        {
            _resolver = resolver;
        }
    }
}
