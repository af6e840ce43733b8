/*
 * Turns XML declaration documents into components, keeps the enabled ones ordered by level, and
 * calls Initialize on each in that order. Documents pass through FromXmlDeclaration, then
 * ToExecutableList filters and sorts them, then IniciarServicios starts them. Restart and removal
 * build a fresh component from the same declaration and call Reiniciar or Terminate on it.
 */
using Telvatia.Portable.Choreography;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents
{
    public class DeclarativeComponentManager
    {

        /// <summary>
        /// Starts the given components as they are, in array order, with no enabled check or level
        /// sorting.
        /// </summary>
        public static void InicializarDeclarativeComponents(Choreographer cho, DeclarativeComponent[] listaServicios)
        {
            IniciarServicios(cho, listaServicios);
        }

        public static void InicializarDeclarativeComponents(Choreographer cho, XmlDocument fichero)
        {
            InicializarDeclarativeComponents(cho, new XmlDocument[] { fichero });
        }

        public static void InicializarDeclarativeComponents(Choreographer cho, XmlDocument[] ficheros)
        {
            DeclarativeComponent[] lservicios = ToExecutableList(ficheros);
            InicializarDeclarativeComponents(cho, lservicios);
        }
        /// <summary>
        /// Builds a new component from the XML, which finds the running service or process by its name.
        /// </summary>
        public static void ReiniciarDeclarativeComponent(Choreographer cho, XmlDocument doc)
        {

            DeclarativeComponent s = FromXmlDeclaration(doc);
            if (s != null) s.Reiniciar(cho);
        }

        public static void EliminarDeclarativeComponent(Choreographer cho, XmlDocument doc)
        {
            DeclarativeComponent s = FromXmlDeclaration(doc);
            if (s != null) s.Terminate(cho);
        }

        /// <summary>
        /// A Service element takes precedence, so a document holding both Service and Process
        /// elements yields only the service, and only the first match is used. Returns null when
        /// neither is found or the query throws.
        /// </summary>
        public static DeclarativeComponent FromXmlDeclaration(XmlDocument doc)
        {
            DeclarativeComponent s = null;
            try
            {
                XmlNodeList result = doc.SelectNodes("//Service");
                if (result.Count > 0)
                {
                    return new DeclarativeService(result[0]);
                }
                result = doc.SelectNodes("//Process");
                if (result.Count > 0)
                {
                    return new DeclarativeProcess(result[0]);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }

            return s;
        }
        /// <summary>
        /// Disabled components are dropped, and the rest are inserted by ascending level with ties
        /// kept in input order.
        /// </summary>
        public static DeclarativeComponent[] ToExecutableList(IEnumerable<DeclarativeComponent> doc)
        {
            LinkedList<DeclarativeComponent> Resultado = new LinkedList<DeclarativeComponent>();
            foreach (var serv in doc)
            {
                if (serv.enabled)
                {
                    EncolaServicioSegunNivel(Resultado, serv);
                }
            }

            return Resultado.ToArray();
        }

        /// <summary>
        /// Documents that yield no component, or a disabled one, are skipped without stopping the
        /// rest of the list.
        /// </summary>
        public static DeclarativeComponent[] ToExecutableList(IEnumerable<XmlDocument> doc)
        {
            List<DeclarativeComponent> Resultado = new List<DeclarativeComponent>();

            foreach (XmlDocument d in doc)
            {
                try
                {


                    var serv = FromXmlDeclaration(d);
                    if (serv != null)
                        if (serv.enabled)
                        {
                            Resultado.Add(serv);
                        }
                }catch(Exception e)
                {Console.WriteLine(e.Message);
                }
            }

            return ToExecutableList(Resultado);
        }

        /// <summary>
        /// Keys are component names; Dictionary.Add throws on a duplicate or null name.
        /// </summary>
        public static Dictionary<string, DeclarativeComponent> getDeclarativeComponentTable(IEnumerable<DeclarativeComponent> dc)
        {


            Dictionary<string, DeclarativeComponent> Resultado = new Dictionary<string, DeclarativeComponent>();
            foreach (DeclarativeComponent d in dc)
            {
                Resultado.Add(d.name, d);
            }

            return Resultado;
        }

        private static void IniciarServicios(Choreographer cho, IEnumerable<DeclarativeComponent> l)
        {
            foreach (DeclarativeComponent ds in l)
            {
                ds.Initialize(cho);
            }
        }

        /// <summary>
        /// Walks past every entry whose level is less than or equal to the new one, so the insert
        /// lands after its equals. Levels arriving as 2, 1, 2, 0 end as 0, 1, 2, 2, with the two 2s
        /// in arrival order.
        /// </summary>
        private static void EncolaServicioSegunNivel(LinkedList<DeclarativeComponent> listaServicios, DeclarativeComponent s)
        {
            int nivel = s.level;
            LinkedListNode<DeclarativeComponent> pos = listaServicios.First;

            while (pos != null && pos.Value.level <= nivel)
            {
                pos = pos.Next;
            }
            if (pos != null)
                listaServicios.AddBefore(pos, s);
            else
                listaServicios.AddLast(s);

        }
    }
}
