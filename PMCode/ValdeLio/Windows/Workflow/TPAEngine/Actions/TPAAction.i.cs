/*
 * Base for workflow actions. Each action carries a parameter dictionary, an id, a name and its own
 * runtime type. Subclasses implement DoAction and their own XML reading and writing for
 * IXmlSerializable.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Telvatia.Utils.Dictionary;

namespace ValdeLio.Windows.Workflow.TPAEngine.Actions
{
    public abstract class TPAAction : IXmlSerializable
    {
        public Dictionary<string, object> Parametros = new Dictionary<string, object>();
        public System.Guid ID;
        public String Nombre;
        public Type ActionType;

        public abstract void DoAction(Guid node, telvatia.choreography.tpa.TPAEngine.TPAInstance ClusterDatos);
        /// <summary>
        /// ActionType records the concrete subclass, not TPAAction.
        /// </summary>
        public TPAAction()
        {
            ActionType = this.GetType();
        }


        /// <summary>
        /// When Paralelizable returns true, which is the default, DoAction is queued on the thread
        /// pool and this method returns without waiting. The instance id and the instance go
        /// through an object array. Otherwise DoAction runs on the calling thread.
        /// </summary>
        public virtual void DoParallelAction(telvatia.choreography.tpa.TPAEngine.TPAInstance ClusterDatos)
        {
            if (this.Paralelizable())
            {
                ThreadPool.QueueUserWorkItem((o) =>
                {
                    object[] arr = o as object[];
                    DoAction((Guid)arr[0], arr[1] as telvatia.choreography.tpa.TPAEngine.TPAInstance);
                }, new object[] { ClusterDatos.InstanceID, ClusterDatos });
            }
            else DoAction(ClusterDatos.InstanceID, ClusterDatos);
        }

        public virtual bool Paralelizable()
        {
            return true;
        }

        public abstract void ReadXml(XmlReader reader);

        public virtual XmlSchema GetSchema()
        {
            return null;
        }


        public abstract void WriteXml(XmlWriter writer);
    }
}
