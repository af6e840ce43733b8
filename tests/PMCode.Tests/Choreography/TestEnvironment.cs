using System;
using System.Linq;
using Telvatia.Windows.BasicServices.Choreography;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Xunit;

namespace PMCode.Tests.Choreography
{
    /// <summary>
    /// The framework's only concrete environment is the WPF one (WindowsChoreographyEnvironment):
    /// this one starts the declared services the same way, without a dispatcher.
    /// </summary>
    public class TestEnvironment : StandardChoreographyEnvironment, IDisposable
    {
        public TestEnvironment(string config = null)
        {
            if (config != null)
                servicios = new ChoreographyConfigFileHandler(config).Servicios;
        }

        protected override void InitializeServices()
        {
            DeclarativeComponentManager.InicializarDeclarativeComponents(getCurrentChoreographer(), servicios.Values.ToArray());
        }

        public override void ExecuteonDispatcher(Action a)
        {
            a();
        }

        public void Dispose()
        {
            Stop();
        }
    }

    /// <summary>The environment is static: tests that start one run one at a time.</summary>
    [CollectionDefinition("Choreography", DisableParallelization = true)]
    public class ChoreographyCollection
    {
    }
}
