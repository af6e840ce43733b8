/*
 * Reads a service definition from XML and turns it into an IServicio registered with a
 * Choreographer. The Service element gives the id, its class child gives the type name, and
 * property children give values assigned to the new instance. String values are converted to a
 * field's type when the XSD converter supports that type. An object that is not an IServicio is
 * wrapped in WrapperServicio. The inherited name is the directory key, while id becomes the
 * service's identifier. The component can also list the assemblies that the class depends on.
 */
using Telvatia.Portable.Choreography;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Windows.Utils.Reflection;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml;

namespace Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents
{
    public class DeclarativeService : DeclarativeComponent
    {
        public DeclarativeService(XmlNode nod) : base(nod)
        {
            XpathNodo = "//Service";
        }

        public string clase
        {
            get { 
                string r= getAtributo(this.XpathNodo+"/class", "name");
                if (r != null) return r;
                else return null;
            }
        }

        public string id
        {
            get
            {
                string retorno = getAtributo(this.XpathNodo, "id");
                if (retorno != null) {
                    return retorno;
                }
                else
                    return null;
            }
        }

        public Dictionary<string, object> propiedades
        {
            get
            {
                Dictionary<string, object> ret = new Dictionary<string, object>();
                try
                {
                    // The leading // searches the whole document, so properties of every Service
                    // element in it are collected.
                    XmlNodeList lnodos = this.doc.SelectNodes(this.XpathNodo + "/class/property");
                    foreach (XmlNode n in lnodos)
                    {
                        // A value attribute gives a string. Otherwise the element's first child
                        // node is stored as is, or null when there is none. A duplicate or missing
                        // name throws and ends the loop, but the entries read so far are still
                        // returned.
                        if (n.Attributes["value"] != null)
                        {
                            ret.Add(n.Attributes["name"].Value, n.Attributes["value"].Value);
                        }
                        else
                        {
                            ret.Add(n.Attributes["name"].Value, n.FirstChild);
                        }
                    }
                } catch (Exception ex)
                {
                    Console.WriteLine("Error al leer propiedades");
                    Console.WriteLine(ex.StackTrace);
                }
                return ret;
            }
        }

        /// <summary>
        /// Returns null and logs the error if the type cannot be created. Property failures are
        /// logged one by one and do not stop creation.
        /// </summary>
        public IServicio CrearServicio()
        {
            IServicio iserv = null;
            try{
                object o = ObjectReflection2.CrearInstanciadeTipo(clase);
                ActualizarPropiedades(o);
                iserv = o as IServicio;
                if (iserv == null) {
                    iserv = new Telvatia.Portable.Choreography.Wrapper.WrapperServicio(id, o);
                }
                else
                {
                    iserv.setIdentificadorAccion(id);
                }
            } catch (Exception ex)
            {
                Telvatia.Portable.Choreography.Choreographer.LogError.PropagarMensajeApp(0, "Error al inicializar la clase " + clase + ". " + ex.Message);
            }
            return iserv;
        }

        /// <summary>
        /// Only public fields are considered, not properties. Example: the string "42" for an int
        /// field that the converter accepts is converted through FromXSDType, while a value of
        /// matching type or a non-string passes through. A null value throws at valor.GetType()
        /// once the field exists, and ActualizarPropiedades logs it.
        /// </summary>
        private object InfiereSerializacion(object obj, string campo, object valor)
        {
            FieldInfo fi = obj.GetType().GetField(campo);
            if (fi != null && 
                !fi.FieldType.Equals(valor.GetType()) && valor.GetType().Equals(typeof(string)) &&
                Telvatia.Portable.Choreography.Serializator.XSDType.ConvertidorTipoXSD.TipoValido(fi.FieldType))
            {
                valor=Telvatia.Portable.Choreography.Serializator.XSDType.ConvertidorTipoXSD.FromXSDType((string)valor, fi.FieldType);
            }
            
            return valor;
        }

        protected void ActualizarPropiedades(object obj)
        {
            Dictionary<string, object> dic = this.propiedades;
            foreach (string k in dic.Keys)
            {
                try
                {
                    object objv = dic[k];
                    objv = InfiereSerializacion(obj, k, objv);
                    ObjectReflection2.SetAttributo(obj, k, objv);
                }
                catch (Exception ex)
                {
                    Console.WriteLine("Error al inicializar la propiedad: " + k);
                    Console.WriteLine(ex.StackTrace);
                }
            }
        }

        /// <summary>
        /// Registers under the component name. Nothing is added when creation failed.
        /// </summary>
        public override void Initialize(Telvatia.Portable.Choreography.Choreographer cho)
        {
            IServicio iserv = CrearServicio();
            if(iserv!=null){
            cho.AddServicio(name, iserv);
            Choreographer.SendLogMessage(1, "Inicializado Servicio " + name + " en " + this.id);
            }
        }
        /// <summary>
        /// Removes by name, so a service that was stored under a GUID-suffixed key after a name
        /// clash is not found.
        /// </summary>
        public override void Terminate(Choreographer cho)
        {
            cho.TerminarServicio(name);
            Choreographer.SendLogMessage(1, "Finalizado Servicio " + name + " en " + this.id);
        }
        /// <summary>
        /// Always removes the old instance first, and creates a fresh one only while enabled.
        /// </summary>
        public override void Reiniciar(Choreographer cho)
        {
            cho.TerminarServicio(name);
            if (this.enabled)
            {
                IServicio iserv = CrearServicio();
                if (iserv != null) { 
                    cho.AddServicio(name, iserv);
                    Choreographer.SendLogMessage(1, "Reiniciado Servicio " + name + " en " + this.id);
                }
            }
            else
            {
                Choreographer.SendLogMessage(1, "Servicio " + name + " Deshabilitado");
            }
       }

        /// <summary>
        /// Keys are assembly full names: the class's own assembly comes first, and dependencies
        /// already present are skipped. If the type cannot be resolved, the class name maps to
        /// null.
        /// </summary>
        public Dictionary<string, AssemblyName> getAssemblyDependences()
        {
            Dictionary<string, AssemblyName> lret = new Dictionary<string, AssemblyName>();
            Type tipocontexto = ObjectReflection2.RecuperarTipodeContexto(clase);
            if (tipocontexto != null)
            {
                lret.Add(tipocontexto.Assembly.FullName, tipocontexto.Assembly.GetName());
                List<AssemblyName> dependencias = ObjectReflection2.RecuperaListaDependencias(tipocontexto.Assembly, new List<AssemblyName>() { tipocontexto.Assembly.GetName() });
                foreach (AssemblyName an in dependencias)
                {
                    if(!lret.ContainsKey(an.FullName))
                        lret.Add(an.FullName, an);
                }
            }
            else
            {
                lret.Add(clase, null);
            }
            return lret;
        }
    }
}
