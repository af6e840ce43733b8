/*
 * Reflection utilities for reading, writing and creating objects by name. They read and set public
 * fields, fall back to property setters, follow dotted field paths, find types among loaded
 * assemblies and invoke methods with positional or named arguments. Creating an object by name
 * looks its type up across loaded assemblies, then sets each value through the same setter used
 * for single assignments. The command dispatcher calls methods through CallFunction.
 */
using Telvatia.Utils.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace ValdeLio.Common.Helpers
{
    class ReflectionHelper
    {
        public static Dictionary<String, Object> getAtributosdeObjeto(object o)
        {
            return getAtributosdeObjeto(o, false);
        }
        public static Dictionary<String, Object> getAtributosdeObjeto(object o, bool Literal)
        {
            Dictionary<String, Object> r = new Dictionary<String, Object>();
            FieldInfo[] fi = o.GetType().GetFields();
            for (int fc = 0; fc < fi.Length; fc++)
            {
                // Only public fields are read, not properties; constants are skipped unless
                // Literal is true.
                if (Literal || !fi[fc].IsLiteral)
                    r.Add(fi[fc].Name, fi[fc].GetValue(o));
            }
            return r;
        }
        public static T CrearObjeto<T>(Dictionary<String, Object> fields)
        {
            // No arguments are passed, so T needs a public parameterless constructor. Each key
            // then goes through SetAttributo, and a key matching neither a public field nor a
            // public property setter fails inside CallFunction.
            object NuevoObjeto = CrearInstanciadeTipo(typeof(T).ToString());
            foreach (string key in fields.Keys)
            {
                SetAttributo(NuevoObjeto, key, fields[key]);
            }
            return (T)NuevoObjeto;
        }
        public static List<string> getAtributosdeTipo(Type t)
        {
            List<string> r = new List<string>();
            FieldInfo[] fi = t.GetFields();
            for (int fc = 0; fc < fi.Length; fc++)
            {
                r.Add(fi[fc].Name);
            }
            return r;
        }
        public static object RellenarAtributosObjeto(object o, object[] att)
        {
            FieldInfo[] fi = o.GetType().GetFields();
            // Values are matched to fields by position in the array GetFields returns, so att must
            // follow that order and be no longer than the number of public fields.
            for (int fc = 0; fc < att.Length; fc++)
            {
                fi[fc].SetValue(o, att[fc]);
            }
            return o;
        }
        public static bool HeredaDe(object o, Type t)
        {
            // Recorro la jerarquia desde la clase base hasta System.Object
            for (Type i = o.GetType(); i != null; i = i.BaseType)
            {
                // Compares exact types along the base-class chain only, so interfaces never match;
                // the object's own type returns true.
                if (i == t)
                    return true;
            }
            return false;
        }
        public static Type RecuperarTipodeContexto(string tipo)
        {
            Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
            // The first loaded assembly that knows the name wins; null when none does.
            for (int i = 0; i < assemblies.Length; i++)
            {
                Type t = assemblies[i].GetType(tipo, false);
                if (t != null) return t;
            }
            return null;
        }
        public static object GetCampodeObjeto(object o, string campo)
        {
            return o.GetType().GetField(campo).GetValue(o);
        }
        public static void SetAttributo(object obj, string campo, object valor)
        {
            FieldInfo r = obj.GetType().GetField(campo);
            if (r != null)
            {
                r.SetValue(obj, valor);
            }
            else
            {
                CallFunction(obj, "set_" + campo, new object[] { valor });
            }
        }
        public static object CrearInstanciadeTipo(string tipo, Assembly ensamblado)
        {
            return CrearInstanciadeTipo(tipo, ensamblado, null);
        }

        public static object CrearInstanciadeTipo(string tipo, params object[] parametros)
        {
            // An unknown name gives a null type here, and reading its Assembly throws before the
            // wrapped creation below.
            Assembly ensamblado = RecuperarTipodeContexto(tipo).Assembly;
            return CrearInstanciadeTipo(tipo, ensamblado, parametros);
        }

        public static object CrearInstanciadeTipo(string tipo, Assembly ensamblado, params object[] parametros)
        {
            object r = null;
            try
            {
                Type t = ensamblado.GetType(tipo);
                // With null or empty parametros the public parameterless constructor is used;
                // otherwise a constructor whose parameters fit the given values.
                r = Activator.CreateInstance(t, parametros);
            }
            catch (Exception e)
            {
                // Any failure, including a type missing from the assembly, is rethrown as a plain
                // Exception with the original message and stack trace as text, not as
                // InnerException.
                throw new Exception("El Assembly no esta en el contexto o no es una biblioteca de Clases válida: " + e.Message + "\n" + e.StackTrace);
            }
            return r;
        }
        public static object GetCampoCompuestodeObjeto(object o, string Campo)
        {
            // Walks a dotted path one public field per step: "a.b.c" reads field a, then resolves
            // "b.c" on that value. A null value along the way or a missing field throws.
            string[] Campos = Campo.Split('.');
            switch (Campos.Length)
            {
                case 0:
                    return null;
                case 1:
                    {
                        return GetCampodeObjeto(o, Campo);
                    }
                default:
                    {
                        return GetCampoCompuestodeObjeto(GetCampodeObjeto(o, Campos[0]), String.Join(".", Campos, 1, Campos.Length - 1));
                    }
            }
        }

        public static void SetCampoCompuestodeObjeto(object o, string Campo, object valor)
        {
            string[] Campos = Campo.Split('.');
            switch (Campos.Length)
            {
                case 0:
                    {
                        break;
                    }
                case 1:
                    {
                        SetAttributo(o, Campo, valor);
                        break;
                    }
                default:
                    {
                        // Intermediate steps read fields only, while the last segment goes through
                        // SetAttributo and may be a property.
                        SetCampoCompuestodeObjeto(GetCampodeObjeto(o, Campos[0]), String.Join(".", Campos, 1, Campos.Length - 1), valor);
                        break;
                    }
            }
        }

        public static object CallFunction(object o, string Nombre, object[] Attributos)
        {
            // Looked up by name alone, so the method must be public and not overloaded.
            MethodInfo fi = o.GetType().GetMethod(Nombre);
            return fi.Invoke(o, Attributos);
        }
        public static object CallFunction(object o, MethodInfo fi, params object[] parametros)
        {
            return fi.Invoke(o, parametros);
        }

        public static object CallFunction(object o, MethodInfo fi, Dictionary<string, object> parametros)
        {
            ParameterInfo[] pi = fi.GetParameters();
            Object[] pu = new object[pi.Length];

            try
            {
                // Arguments are placed by parameter name. A missing key throws
                // KeyNotFoundException and switches to the fallback, which passes the dictionary's
                // values in enumeration order, e.g. f(a, b) given keys a and c receives those two
                // values. A count mismatch then makes Invoke throw.
                for (int i = 0; i < pu.Length; i++)
                {
                    pu[pi[i].Position] = parametros[pi[i].Name];
                }
            }
            catch
            {//SI hay discordancia en los nombres de los parametros...
             //Al llegar aqui El array ya se ha perdido, lo guarneceremos  de objetos nulos simplemente para poder copiar
                pu = new object[parametros.Values.Count];
                parametros.Values.CopyTo(pu, 0);
            }
            return fi.Invoke(o, pu);
        }

        public static object CallFunction(object o, string Nombre, Dictionary<string, object> parametros)
        {

            MethodInfo fi = o.GetType().GetMethod(Nombre);
            return CallFunction(o, fi, parametros);
        }
        public static bool IsDictionaryFunction(MethodInfo mi)
        {
            // True only for exactly one parameter of the exact type Dictionary<string, object>.
            ParameterInfo[] pi = mi.GetParameters();
            if (pi.Length != 1)
                return false;
            return pi[0].ParameterType == typeof(Dictionary<string, object>);
        }
        public static bool IsDictionaryFunction(object o, String Nombre)
        {
            return IsDictionaryFunction(o.GetType().GetMethod(Nombre));
        }
        public static object CallDictionaryFunction(object o, string Nombre, Dictionary<string, object> parametros)
        {
            MethodInfo fi = o.GetType().GetMethod(Nombre);
            // Passes the whole dictionary as the single argument, unlike CallFunction, which
            // spreads entries over parameters.
            if (IsDictionaryFunction(fi))
            {
                return fi.Invoke(o, new object[] { parametros });
            }
            else
            {
                throw new Exception("No es una funcion Valida");
            }
        }


    }
}
