/*
 * Builds Castle dynamic proxies for a class or an interface, each with a fresh ServiceInterceptor
 * that logs before and after every call. A class proxy still runs the class's own code for members
 * it implements. An interface proxy has no target, so every call returns the default value of its
 * return type.
 */
using Castle.DynamicProxy;
using System;

namespace Telvatia.Windows.BasicServices.Choreography.ServicesProxy
{
    public class ServiceProxyGenerator
    {
        /// <summary>
        /// Interceptor that calls the real method when one exists and otherwise returns the default value of the return type.
        /// </summary>
        public class ServiceInterceptor : IInterceptor
        {
            public void Intercept(IInvocation invocation)
            {
                Console.WriteLine("Before target call");
                try
                {
                    if (invocation.MethodInvocationTarget != null && !invocation.MethodInvocationTarget.IsAbstract)
                    {
                        invocation.Proceed();
                    }
                    else
                    {
                        // No implementation to call: return the default value of the return type.
                        Type returnType = invocation.Method.ReturnType;
                        invocation.ReturnValue = returnType.IsValueType && returnType != typeof(void)
                            ? Activator.CreateInstance(returnType)
                            : null;
                    }
                }
                catch (Exception e)
                {
                    Console.WriteLine("Target threw an exception!" + e.Message);
                    throw;
                }
                finally
                {
                    // Printed in finally, so it appears even when the target throws.
                    Console.WriteLine("After target call");
                }
            }
        }

        /// <summary>
        /// Castle intercepts only virtual members, and T needs a parameterless constructor the
        /// proxy can call.
        /// </summary>
        public T GenerateClass<T>() where T : class
        {
            Console.WriteLine("Log: Generando Proxy");

            var generator = new ProxyGenerator();
            return generator.CreateClassProxy<T>(new ServiceInterceptor());

        }

        public T GenerateInterface<T>()
        {
            Console.WriteLine("Log: Generando Interface");

            var generator = new ProxyGenerator();
            // For example, an int method on this proxy returns 0 and a string method returns null.
            return (T)generator.CreateInterfaceProxyWithoutTarget(typeof(T), new ServiceInterceptor());

        }


    }
}
