/*
 * Serializable description of services as a tree: services hold methods, and methods hold
 * parameter and result entries whose types are stored as XSD type names. Entries are built from
 * reflection metadata, either for published names (BasicService) or for every public method of a
 * type (FromType). fusiona merges entries from several services into one descriptor.
 * ObjectSerializer converts the whole tree to and from JSON, and the parameterless constructors
 * leave fields for deserialization to fill.
 */
using System;
using System.Collections.Generic;
using Telvatia.Portable.Utils;
using System.Reflection;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Portable.Choreography.Serializator.XSDType;

namespace Telvatia.Portable.Choreography
{
    public class ServiceDescriptor
    {
        #region Campos estaticos con Etiquetas
        public const string ETIQUETA_SERVICIOS = "Services";
        public const string ETIQUETA_SERVICIO = "Service";
        public const string ETIQUETA_METODO = "Method";
        public const string ETIQUETA_PARAMETRO = "Param";
        public const string ETIQUETA_ATTNOMBRE = "name";
        public const string ETIQUETA_ATTDESCRIPCION = "description";
        public const string ETIQUETA_ATTTIPORETORNO = "returntype";

        public const string ETIQUETA_DEFAULTMODIFICADORRETORNO = "Result";
        public const string ETIQUETA_ATTTIPO = "type";
        #endregion

        #region Servicios

        public List<Servicio> servicios = new List<Servicio>();

        /// <summary>
        /// Appends the other descriptor's service objects themselves, without duplicate checks, and
        /// returns this instance for chaining.
        /// </summary>
        public ServiceDescriptor fusiona(ServiceDescriptor sd1)
        {
            foreach (Servicio s2 in sd1.servicios)
            {
                this.servicios.Add(s2);
            }
            return this;
        }

        #endregion


        public string ToJSON()
        {
            return ObjectSerializer.ToJson(this);
        }

        public static ServiceDescriptor FromJSON(string json)
        {
            return ObjectSerializer.FromJson<ServiceDescriptor>(json);
        }

        public class Parametro
        {
            public string nombre;
            public string descripcion;
            public string tipo;

            public Parametro()
            {
            }

            public Parametro(string _name, string _descrip, Type _tipo)
            {
                this.nombre = _name;
                this.descripcion = _descrip;
                // The type is kept only as its XSD type name from ConvertidorTipoXSD.
                this.tipo=ConvertidorTipoXSD.ToXSDType(_tipo);
            }
        }
        public class Metodo
        {
            public string nombre;
            public string descripcion;
            public List<Parametro> pars = new List<Parametro>();
            public List<Parametro> Resultados = new List<Parametro>();
          

            public Metodo()
            { }
            /// <summary>
            /// Adds exactly one result entry, named after the method plus "Result", so Alive gives
            /// "AliveResult" with the return type. pars starts empty for the caller to fill.
            /// </summary>
            public Metodo(string _name, string _descrip, Type _tiporetorno)
            {
                this.nombre = _name;
                this.descripcion = _descrip;
                string _resultado = this.nombre + ETIQUETA_DEFAULTMODIFICADORRETORNO;
                this.Resultados.Add(new Parametro(_resultado, "", _tiporetorno));
                this.pars = new List<Parametro>();
            }
        }
        public class Servicio
        {
            public string ID;
            public string Descripcion;
            public string ServiceType;
            public string Implements;
            public List<Metodo> mets;
            public Servicio()
            { }
            /// <summary>
            /// Implements holds the full names of all the type's interfaces joined by semicolons,
            /// for example "A;B". mets starts empty.
            /// </summary>
            public Servicio(string _ID, string _descrip, Type sType)
            {
                this.ID = _ID;
                this.Descripcion = _descrip;

                this.ServiceType = sType.FullName;

                List<string> inter = new List<string>();
                foreach (Type i in sType.GetInterfaces())
                {
                    inter.Add(i.FullName);
                }
                this.Implements = string.Join(";",inter);

                this.mets = new List<Metodo>();
            }
           
        }

        /// <summary>
        /// Describes every public method of the type, including inherited ones such as ToString and
        /// property accessors, each with its name as description.
        /// </summary>
        public static ServiceDescriptor.Servicio FromType(Type t, string Id)
        {
            ServiceDescriptor.Servicio serv =
            new ServiceDescriptor.Servicio(Id, "", t);
            foreach (MethodInfo mi in t.GetMethods())
            {
                ServiceDescriptor.Metodo m = new ServiceDescriptor.Metodo(mi.Name, mi.Name, mi.ReturnType);
                ParameterInfo[] pi = mi.GetParameters();
                foreach (ParameterInfo i in pi)
                {
                    m.pars.Add(new ServiceDescriptor.Parametro(i.Name, i.Name, i.ParameterType));
                }
                serv.mets.Add(m);
            }

            return serv; 
        }
    }
}
