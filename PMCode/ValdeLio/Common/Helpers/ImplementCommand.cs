/*
 * Dispatches named commands by reflection. Methods marked with this attribute on objects
 * registered in a static list are invoked when a command with the matching name is sent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValdeLio.Common.Helpers
{
    class ImplementCommand : Attribute
    {
        static List<object> Implementers = new List<object>();

        string cmm;

        public ImplementCommand(string c)
        {
            cmm = c;
        }

        /// <summary>
        /// There is no duplicate check, so an object added twice has its methods run twice per
        /// command; RemoveImplementer removes one occurrence.
        /// </summary>
        public static bool AddImplementer(object o)
        {
            Implementers.Add(o);
            return true;
        }
        public static bool RemoveImplementer(object o)
        {
            if (Implementers.Contains(o))
            {
                Implementers.Remove(o);
                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// Adds the new object even when the old one was not registered.
        /// </summary>
        public static bool ReplaceImplementer(object old, object nuevo)
        {
            RemoveImplementer(old);
            return AddImplementer(nuevo);
        }
        public static void SendCommand(string comando, params object[] parametros)
        {
            // On every send, each registered object's public methods are scanned, and every match
            // runs with the same parameters, in registration order.
            foreach (object o in Implementers)
            {
                foreach (MethodInfo fi in o.GetType().GetMethods())
                {
                    foreach (object a in fi.GetCustomAttributes(typeof(ImplementCommand), true))
                    {
                        ImplementCommand cmm = a as ImplementCommand;
                        if (cmm!=null && cmm.cmm==comando)
                        {
                            ReflectionHelper.CallFunction(o, fi, parametros);
                        }
                    }
                }
            }
        }
    };
}
