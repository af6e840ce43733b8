using Castle.DynamicProxy;
using System;

namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class ServiceProxyGenerator
    {
        /// <summary>
        /// Interceptor that never calls a target and sets every return value to the int 0.
        /// </summary>
        public class ServiceInterceptor : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                Console.WriteLine("Before target call");
                try
                {
                    // Assigning int 0 fails for methods whose return type is not compatible with
                    // int.
                    invocation.ReturnValue = 0;
                }
                catch (Exception e)
                {
                    Console.WriteLine("Target threw an exception!" + e.Message);
                    throw;
                }
                finally
                {
                    Console.WriteLine("After target call");
                }
            }
        }

        public T GenerateClass<T>() where T : class
        {
            Console.WriteLine("Log: Generando Proxy");

            var generator = new ProxyGenerator();
            return generator.CreateClassProxy<T>(new ServiceInterceptor());

        }

        /// <summary>
        /// The resulting proxy has no target; every call goes to ServiceInterceptor.
        /// </summary>
        public T GenerateInterface<T>()
        {
            Console.WriteLine("Log: Generando Interface");

            var generator = new ProxyGenerator();
            return (T)generator.CreateInterfaceProxyWithoutTarget(typeof(T), new ServiceInterceptor());

        }


    }
}
