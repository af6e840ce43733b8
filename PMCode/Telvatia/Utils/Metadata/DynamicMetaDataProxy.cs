/*
 * Uses Castle DynamicProxy to build interface implementations with no target object, where every
 * property getter and setter reads or writes the DynamicMetaData indexer under the property's
 * name. The generic subclass exposes the proxy already cast to the interface. The cached variant
 * keeps one interceptor per interface type and re-points it at the latest target on each request,
 * so proxies handed out earlier for that type then read and write the newest target.
 */
using System;
using System.Collections.Generic;
using Castle.DynamicProxy;

namespace Telvatia.Utils.Metadata
{
    [Serializable()]
    public class DynamicMetaDataProxy : IInterceptor
    {
        public object proxy;

        public DynamicMetaData target { get; set; }

        public DynamicMetaDataProxy(Type t,DynamicMetaData _target = null)
        {
            target = _target;
            ProxyGenerator gen = new ProxyGenerator();
            proxy = gen.CreateInterfaceProxyWithoutTarget(t, this);
        }

        public void Intercept(IInvocation invocation)
        {
            if (invocation.Method.Name.StartsWith("get_")) 
            {
                // Stripping the four-character "get_" prefix turns property Price into key
                // "Price"; methods that are not accessors leave ReturnValue unset.
                invocation.ReturnValue = target[invocation.Method.Name.Substring(4)];
            }
            else if (invocation.Method.Name.StartsWith("set_"))
            {
                // A property setter receives exactly one argument, the assigned value.
                target[invocation.Method.Name.Substring(4)] = invocation.Arguments[0];
            }
        }
    }

    public class DynamicMetaDataProxy<T> : DynamicMetaDataProxy
    {
        /// <summary>
        /// Hides the base field with a typed view of the same proxy object.
        /// </summary>
        public new T proxy
        {
            get
            {
                return (T)(base.proxy);
            }
        }

        public DynamicMetaDataProxy(DynamicMetaData _target=null):base(typeof(T),_target)
        {
        }
    }

    public class CachedDynamicMetadataProxy
    {
        Dictionary<Type, DynamicMetaDataProxy> Cache = new Dictionary<Type, DynamicMetaDataProxy>();

        public T getProxy<T>(DynamicMetaData target)
        {
            if (!Cache.ContainsKey(typeof(T)))
            {
                // Built once per interface type with no target; the line after it sets the target
                // on every call.
                Cache[typeof(T)] = new DynamicMetaDataProxy(typeof(T), null);
            }
            Cache[typeof(T)].target = target;
            return (T)(Cache[typeof(T)].proxy);
        }
    }
}
