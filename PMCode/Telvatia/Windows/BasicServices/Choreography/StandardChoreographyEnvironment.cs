/*
 * Sets up a choreography environment whose identifiers are prefixed with the local machine name
 * and which, by default, adds a service-discovery proxy to its choreographer.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.ChoreographerEnvironment;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils.Net;
using System;
using System.Collections.Generic;

namespace Telvatia.Windows.BasicServices.Choreography
{
    public abstract class StandardChoreographyEnvironment : ChoreographyEnvironment
    {
        /// <summary>
        /// For example, id "Logger" on machine "HOST" gives "HOST.Logger".
        /// </summary>
        public static string MachineNameId(string id)
        {
            return Localhost.getLocalMachineName() + "." + id;
        }
        public bool startServiceProxy = true;
         /// <summary>
         /// GenerateProxy looks descriptor IDs up here, and a hit makes the proxy call the stored
         /// component directly.
         /// </summary>
         public Dictionary<string, DeclarativeComponent> servicios = new Dictionary<string, DeclarativeComponent>();
        public ChoreographyServicesProxy ServicesProxy = null;

        public StandardChoreographyEnvironment() : base()
        {
            getIdFormat = MachineNameId;
            // Gives the choreographer the ".Choreographer" suffix that the default
            // "*.Choreographer" discovery address ends with.
            base.getCurrentChoreographer().setIdentificadorAccion(Localhost.getLocalMachineName() + ".Choreographer");
        }
        protected override void CreateChoreographer()
        {
            base.CreateChoreographer();
            // Field initializers run before the base constructor, so this is already true even if
            // CreateChoreographer runs during base construction.
            if (startServiceProxy)
            {
                ServicesProxy = new ChoreographyServicesProxy();
                // The GUID suffix keeps each environment's proxy ID distinct.
                ServicesProxy.setIdentificadorAccion(Localhost.getLocalMachineName() + ".ChoreographyServicesProxy." + Guid.NewGuid().ToString("N"));
                getCurrentChoreographer().AddServicio(ServicesProxy);
            }
        }
    }
}
