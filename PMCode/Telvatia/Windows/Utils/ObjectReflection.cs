/*
 * Reflection helpers that read an object's public fields and properties into name-keyed
 * dictionaries, write members by name, create instances from type names, find attributed methods
 * and types, list an assembly's non-GAC dependencies, and invoke methods by name. Every member is
 * static and no state is shared. Type names are resolved by Type.GetType or by scanning the
 * assemblies loaded in the current AppDomain. Object building runs CrearObjeto through
 * CrearInstanciadeTipo and then SetAttributo, which converts each value with ConvierteTipo and
 * falls back to CallFunction for set_ methods.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Linq;
using System.Reflection;
using System.Collections.Generic;
using System.Collections;

using System.Runtime.CompilerServices;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization.Formatters;
using System.Runtime.Versioning;
using System.Runtime;
using System.Security.Cryptography;
using System.Security;



namespace Telvatia.Windows.Utils
{
    namespace Reflection
    {


        public  class ObjectReflection
        {
            /// <summary>
            /// Only a lambda whose body is itself a method call succeeds: x =&gt; x.Save(1) yields
            /// Save's MethodInfo, while a property access or a call wrapped in a conversion is not
            /// a MethodCallExpression and throws ArgumentException.
            /// </summary>
            public static MethodInfo GetMethodInfo<T>(Expression<Action<T>> expression)
            {
                var member = expression.Body as MethodCallExpression;

                if (member != null)
                    return member.Method;

                throw new ArgumentException("Expression is not a method", "expression");
            }
            public static List<MethodInfo> getMetodosdeTipo(Type t)
            {
                List<MethodInfo> l = new List<MethodInfo>();
                // Public methods only, as GetMethods without binding flags returns them; the list
                // is a fresh copy the caller may change.
                l.AddRange(t.GetMethods());
                return l;
            }

            public static Dictionary<string,object> getAtributosdeObjeto(object o)
            {
                return getAtributosdeObjeto(o, false);

            }
            public static Dictionary<string, object> getAtributosdeObjeto(object o,bool Literal)
            {
                Dictionary<string,object> atributos = new Dictionary<string,object> ();
                // Only public fields are read. Constants are skipped unless Literal is true, so
                // the one-argument overload returns just the non-constant values.
                FieldInfo[] fi = o.GetType().GetFields();
                for (int i = 0; i < fi.Length; i++)
                {
                    if (Literal || !fi[i].IsLiteral)
                        atributos.Add(fi[i].Name, fi[i].GetValue(o));
                }
                    return atributos;

            }


            /// <summary>
            /// Recursion first descends to the class just below object, so base-level properties
            /// are added before derived ones. The ContainsKey test then keeps the first entry, so a
            /// property redeclared with new in a derived class is read through the base
            /// declaration. Indexers are skipped because GetValue without index arguments cannot
            /// read them.
            /// </summary>
            public static Dictionary<string, object> getPropertiesdeObjetoHeredado(object o,Type t)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                if (t.BaseType != typeof(object))
                {
                    properties = getPropertiesdeObjetoHeredado(o, t.BaseType);
                }

                PropertyInfo[] pi = t.GetProperties();
                for (int i = 0; i < pi.Length; i++)
                {

                    if (!properties.ContainsKey(pi[i].Name) && pi[i].GetIndexParameters().Length == 0)
                        properties.Add(pi[i].Name, pi[i].GetValue(o));
                }
                return properties;

            }

            public static Dictionary<string, object> getPropertiesdeObjetoHeredado(object o)
            {
                return getPropertiesdeObjetoHeredado(o,o.GetType());
            }


            /// <summary>
            /// Case-sensitive linear search over public properties; the first match wins and null
            /// means no such property, where GetProperty would throw on duplicate names.
            /// </summary>
            public static Type getPropertiesType(Type t,string prop)
            {
                PropertyInfo[] pi = t.GetProperties();
                for (int i = 0; i < pi.Length; i++)
                {
                    if (pi[i].Name==prop)
                        return pi[i].PropertyType;
                }
                return null;
            }

            /// <summary>
            /// One GetProperties call on the runtime type; a duplicate name keeps its first value
            /// and indexers are skipped.
            /// </summary>
            public static Dictionary<string, object> getPropertiesdeObjeto(object o)
            {
                Dictionary<string, object> properties = new Dictionary<string, object>();
                PropertyInfo[] pi = o.GetType().GetProperties();
                for (int i = 0; i < pi.Length; i++) {

                    if (!properties.ContainsKey(pi[i].Name) && pi[i].GetIndexParameters().Length == 0)
                        properties.Add(pi[i].Name, pi[i].GetValue(o));
                }
                return properties;
            }

            public static T CrearObjeto<T>(Dictionary<string, object> fields)
            {
                // A one-string call binds to the CrearInstanciadeTipo(string) overload, not the
                // params one, so T is located by its full name and needs a parameterless
                // constructor.
                Object o = CrearInstanciadeTipo(typeof(T).ToString());
                // Each entry goes through SetAttributo, so {"Edad": "30"} sets an int field or
                // property Edad to 30; a key matching no field or property ends in a set_ method
                // lookup.
                foreach (string s in fields.Keys)
                { SetAttributo(o, s, fields[s]); }
                return (T)o;
            }






            public static List<string> getAtributosdeTipo(Type t)
            {
                List<string> atributos = new List<string>();
                FieldInfo[] fi = t.GetFields();
                for (int i = 0; i < fi.Length; i++)
                {
                    // Constants are included here, unlike in getAtributosdeObjeto's default.
                    atributos.Add(fi[i].Name);
                }
                return atributos;

            }
            public static object RellenarAtributosObjeto(object o, object[] att)
            {
                FieldInfo[] fi = o.GetType().GetFields();
                // Values are matched to fields purely by position in the array GetFields returns,
                // with no conversion; more values than fields throws IndexOutOfRangeException, and
                // fewer leave the remaining fields unchanged.
                for (int i = 0; i < att.Length; i++)
                {
                    fi[i].SetValue(o, att[i]);
                }
                return o;
            }

            public static bool HeredaDe(object o, Type t)
            {
                // Walks the class chain from o's runtime type up to object, so an exact match or
                // any base class returns true. Interfaces are never in that chain and always give
                // false. Example: a string checked against typeof(object) is true.
                Type tipo_recuperado = o.GetType();
                while (tipo_recuperado != null)
                {
                    if (tipo_recuperado == t)
                        return true;
                    tipo_recuperado = tipo_recuperado.BaseType;
                }
                return false;
            }




            public static Type RecuperarTipodeContexto(string tipo)
            {
                // Assemblies are tried in the order GetAssemblies returns them, and the first one
                // defining the name wins. GetType with false returns null instead of throwing, so
                // an unknown name ends in null.
                Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                for (int i = 0; i < assemblies.Length; i++)
                {
                    Type t = assemblies[i].GetType(tipo, false);
                    if (t != null)
                        return t;
                }
                return null;
            }




            public static Assembly GetAssemblyFromAssemblyName(AssemblyName name)
            {
                try
                {
                    // An already loaded assembly with an identical full display name is reused
                    // before Assembly.Load is tried; any failure, such as a missing file, yields
                    // null.
                    Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
                    for (int i = 0; i < assemblies.Length; i++)
                    {
                        if (assemblies[i].FullName.Equals(name.FullName))
                            return assemblies[i];
                    }
                    return Assembly.Load(name);
                }
                catch
                {
                    return null;
                }


            }
            /// <summary>
            /// Recupera si el assemblyName esta ya en la lista
            /// </summary>
            /// <param name="a"></param>
            /// <param name="l"></param>
            /// <returns></returns>
            static bool ExisteAssemblyenlista(AssemblyName a, IEnumerable<AssemblyName> l)
            {
                // Names are compared as full display strings, so two versions or cultures of one
                // assembly count as different entries.
                foreach (AssemblyName aux in l)
                {

                    if (a.FullName.Equals(aux.FullName))
                        return true;
                }

                return false;
            }
            public static bool IsAssemblyInGAC(AssemblyName amb)
            {
                try
                {
                    // A null from GetAssemblyFromAssemblyName raises NullReferenceException,
                    // caught below, so an unresolvable assembly counts as not in the GAC.
                    // Resolving may load the assembly into the AppDomain.
                    return GetAssemblyFromAssemblyName(amb).GlobalAssemblyCache;
                }
                catch
                {
                    return false;
                }
            }
            /// <summary>
            /// Recupera los métodos de todos los Assemblies cargados en el AppDomain en curso que contienen el atributo indicado.
            /// </summary>
            /// <typeparam name="T">Type del atributo que buscar en los métodos</typeparam>
            /// <returns>Enumerador de MethodsInfo con los métodos que contienen dicho atributo</returns>
            public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>()
            {
                // Lazy iterator: no assembly is scanned until enumeration starts, and the assembly
                // list is read at that moment.
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var mi in getMethodsbyAttribute<T>(a))
                        yield return mi;
            }
            /// <summary>
            /// Recupera los métodos de los tipos del Assembly indicado que contienen el atributo indicado.
            /// </summary>
            /// <param name="assembly"></param>
            /// <typeparam name="T">Type del atributo que buscar en los métodos</typeparam>
            /// <returns>Enumerador de MethodsInfo con los métodos que contienen dicho atributo</returns>
            public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Assembly assembly)
            {
                foreach (var t in assembly.GetTypes())
                    foreach (var mi in getMethodsbyAttribute<T>(t))
                        yield return mi;
            }
            /// <summary>
            /// Recupera los métodos públicos del tipo indicado que contienen el atributo indicado.
            /// </summary>
            /// <param name="t">Tipo a analizar</param>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Type t)
            {
                // Only public methods are checked. With inherit true, an attribute of type T or
                // derived from T counts, including one inherited from an overridden base method.
                foreach (var mi in t.GetMethods())
                    if (mi.GetCustomAttributes(typeof(T), true).Length > 0)
                        yield return mi;
            }
            /// <summary>
            /// Recupera los tipos de todos los Assemblies cargados en el AppDomain en curso que contienen el Atributo del tipo indicado.
            /// </summary>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public static IEnumerable<Type> GetTypesbyAttribute<T>()
            {
                foreach (var a in AppDomain.CurrentDomain.GetAssemblies())
                    foreach (var mi in GetTypesbyAttribute<T>(a))
                        yield return mi;

            }

            public static IEnumerable<Type> GetTypes<T>()
            {
                Type base_type = typeof(T);

                // Everything assignable to T is returned, including T itself, interfaces and
                // abstract types: GetTypes<IDisposable>() yields IDisposable too. The assembly
                // list is taken at this call, but the query runs on enumeration.
                return AppDomain.CurrentDomain.GetAssemblies()
                    .SelectMany(s => s.GetTypes())
                    .Where(p => base_type.IsAssignableFrom(p));
            }

            /// <summary>
            /// Recupera los tipos del Assembly indicado que contienen el Atributo del tipo indicado.
            /// </summary>
            /// <param name="assembly"></param>
            /// <typeparam name="T"></typeparam>
            /// <returns></returns>
            public static IEnumerable<Type> GetTypesbyAttribute<T>(Assembly assembly)
            {
                // With inherit true, a class whose base class carries an inheritable T attribute
                // is returned as well.
                foreach (var t in assembly.GetTypes())
                    if (t.GetCustomAttributes(typeof(T), true).Length > 0)
                        yield return t;

            }


            /// <summary>
            /// Recupera la lista completa de assemblies referenciada por un Assembly, sea cual sea el nivel de anidamiento. Se vale para definir dependencias de Assembly.En gral, no intenta recuperar los que estan en la GAC.
            /// </summary>
            /// <param name="a">Assembly de partida</param>
            /// <param name="lista">Lista en la que se ira guardando las dependencias</param>
            /// <returns>Retorna la Lista de AssemblyName</returns>
            public static List<AssemblyName> RecuperaListaDependencias(Assembly a, List<AssemblyName> lista)
            {
                // Each non-GAC reference is added to lista before recursing into it, so the
                // membership test stops cycles and repeats. GAC references are neither added nor
                // followed, so their own dependencies are not listed. A reference that cannot be
                // loaded is added but not followed. The starting assembly itself is not added, and
                // lista is filled in place and also returned.
                foreach (AssemblyName b in a.GetReferencedAssemblies())
                {
                    if (!ExisteAssemblyenlista(b, lista))
                    {
                        //Si ya esta incluido el ensamblado, no se intenta recuperar dicho DLL
                        if (!IsAssemblyInGAC(b))
                        {
                            //Si está en el GAC, se recupera del GAC y no es necesario recuperarlo de otro lado.
                            lista.Add(b);
                            Assembly c = GetAssemblyFromAssemblyName(b);
                            if (c != null)
                                RecuperaListaDependencias(c, lista);
                        }
                    }

                }

                return lista;
            }


            public static object CrearInstanciadeTipo(string tipo)
            {
                Object o = null;
                // Type.GetType finds assembly-qualified names and types of this assembly or the
                // core library; anything else falls back to the scan of loaded assemblies.
                Type t = Type.GetType(tipo);
                if (t == null)
                    t = RecuperarTipodeContexto(tipo);
                try
                {
                    // The type's assembly is opened from its file path and the type is built with
                    // its parameterless constructor, so an assembly without a file Location cannot
                    // be used. A null t also fails inside this try, and every failure is rethrown
                    // as a plain Exception carrying the original message and stack trace as text.
                    System.Runtime.Remoting.ObjectHandle oh = Activator.CreateInstanceFrom(t.Assembly.Location, tipo);
                    o = oh.Unwrap();
                    
                }
                catch (Exception e)
                {

                    throw new Exception("El Assembly no esta en el contexto o no es una biblioteca de Clases válida: " + e.Message + "\n" + e.StackTrace);
                }
                return o;}


            public static Object GetCampodeObjeto(object o, String campo)
            {
                
                // Only public fields are read; a missing field makes GetField return null and the
                // call throws NullReferenceException. Properties are not consulted.
                return o.GetType().GetField(campo).GetValue(o);
            }

            public static void SetAttributo(Object obj, String campo, Object valor)
            {

                // Lookup order is public field, then public property, then a public method named
                // set_ plus campo. Field and property values pass through ConvierteTipo. The set_
                // call receives valor unconverted and is chosen by valor's runtime type, so a null
                // valor cannot resolve it.
                FieldInfo fi = obj.GetType().GetField(campo);
                if (fi != null)
                {
                    fi.SetValue(obj, ConvierteTipo(valor, fi.FieldType));



                }
                else
                {
                    PropertyInfo pi = obj.GetType().GetProperty(campo);
                    if (pi != null)
                    {

                        pi.SetValue(obj, ConvierteTipo(valor, pi.PropertyType));

                    }
                    else//Todavía no existe el campo
                    {
                        CallFunction(obj, "set_" + campo, new object[] { valor });

                    }
                }
            }

            /// <summary>
            /// Convert.ChangeType to the member type; a nullable member takes its underlying type
            /// and an enum member its number.
            /// </summary>
            private static object ConvierteTipo(object valor, Type tipo)
            {
                // Example: valor "7" for an int? member makes tipo int, and Convert.ChangeType
                // returns 7. Valor 2 for an enum member gives the enum value numbered 2 through
                // Enum.ToObject, which needs an integral valor. Culture-sensitive conversions
                // follow the current culture.
                tipo = Nullable.GetUnderlyingType(tipo) ?? tipo;
                return tipo.IsEnum && valor != null ? Enum.ToObject(tipo, valor) : Convert.ChangeType(valor, tipo);
            }

        /// <summary>
        /// Crea una instancia del tipo indicado como parámetro. Es necesario que el compilador reconozca a este tipo antes de llamar a este método, o peta.
        /// </summary>
        /// <param name="tipo"></param>
        /// <param name="ensamblado"></param>
        /// <returns></returns>
        public static Object CrearInstanciadeTipo(string tipo, Assembly ensamblado)
            {
                // A null argument array makes Activator.CreateInstance use the parameterless
                // constructor.
                return CrearInstanciadeTipo(tipo, ensamblado,null);

            }

            public static Object CrearInstanciadeTipo(string tipo,  params object[] parametros)
            {
                // The type is looked up only among loaded assemblies; Type.GetType is not tried
                // here. A one-string call never reaches this overload, since the exact
                // CrearInstanciadeTipo(string) is preferred.
                Assembly ensamblado = RecuperarTipodeContexto(tipo).Assembly;

                return CrearInstanciadeTipo(tipo, ensamblado, parametros);
            }
            public static Object CrearInstanciadeTipo(string tipo, Assembly ensamblado, params object[] parametros)
            {
                Object o = null;
                try
                {
                    // A name not defined in ensamblado gives a null type, and
                    // Activator.CreateInstance throws, which is rewrapped below. The constructor
                    // is chosen by the runtime types of parametros.
                    Type t = ensamblado.GetType(tipo);

                    o = Activator.CreateInstance(t, parametros);
                }
                catch (Exception e)
                {

                    throw new Exception("El Assembly no esta en el contexto o no es una biblioteca de Clases válida: " + e.Message + "\n" + e.StackTrace);
                }
                return o;
            }

            public static object ConvierteString(string s, Type t)
            {
                // Enum names are parsed case-sensitively, and numeric strings also work. Guid and
                // int are parsed. Every other target type gets the string back unchanged, so ("5",
                // typeof(long)) returns "5".
                if (t.IsEnum) return Enum.Parse(t, s);
                else if (t == typeof(System.Guid)) return new System.Guid(s);
                else if (t == typeof(int)) return int.Parse(s);

                return s;
            }

            public static Object GetCampoCompuestodeObjeto(object o, string Campo)
            {
                
                // Example: "a.b.c" reads public field a, then recurses with "b.c" on its value,
                // then "c". Every segment must be a public field, and a null step throws.
                string[] campos = Campo.Split('.');

                switch (campos.Length)
                {
                    case 0: return null;
                    case 1: return ObjectReflection.GetCampodeObjeto(o, Campo);
                    default:
                        Object oo = ObjectReflection.GetCampodeObjeto(o, campos[0]);
                        return ObjectReflection.GetCampoCompuestodeObjeto(oo, string.Join(".", campos, 1, campos.Length - 1 ));
                }
            }

            public static void SetCampoCompuestodeObjeto(object o, string Campo,object valor)
            {
                // All segments but the last are read as public fields. The last is written with
                // SetAttributo, so it may also be a property or a set_ method.
                string[] campos = Campo.Split('.');

                switch (campos.Length)
                {
                    case 0: return ;
                    case 1: 
                        ObjectReflection.SetAttributo(o, Campo,valor);
                        return;
                    default:
                        Object oo = ObjectReflection.GetCampodeObjeto(o, campos[0]);
                        ObjectReflection.SetCampoCompuestodeObjeto(oo, string.Join(".", campos, 1, campos.Length - 1 ),valor);
                        return ;
                }
            }


            public static object CallFunction(MethodInfo mi, object[] parametros )
                {
                    // A fresh instance of mi's reflected type is built on every call through its
                    // parameterless constructor. The method is then found again by name and the
                    // runtime types of parametros, so the overload invoked follows the arguments,
                    // not necessarily mi itself.
                    Object o = CrearInstanciadeTipo(mi.ReflectedType.ToString());

                    return CallFunction(o, mi.Name, parametros);
                }
            /// <summary>
            /// Llama a la función adaptando los parámetros para poder suplir los params (parámetros opcionales) de la función.
            /// </summary>
            /// <param name="mi"></param>
            /// <param name="parametros"></param>
            /// <returns></returns>
            public static object CallFunctionWithParams(MethodInfo mi, object[] parametros)
            {
                Object o = CrearInstanciadeTipo(mi.ReflectedType.ToString());
                ParameterInfo[] pis = mi.GetParameters();
                bool hasParams = false;
                if (pis.Length != 0) //check for emptiness
                    hasParams = pis[pis.Length - 1]
                   .GetCustomAttributes(typeof(ParamArrayAttribute), false).Length != 0;
                if (hasParams)
                {
                    // Example: for M(int a, params string[] rest) and parametros [1, "x", "y"],
                    // lastSimple is 1 and plist becomes [1, string[] {"x", "y"}]. Exactly
                    // lastSimple arguments give an empty array; fewer make the length negative,
                    // and Array.CreateInstance throws.
                    int lastSimple = pis.Length - 1;
                    object[] plist = new object[pis.Length];
                    for (int i = 0; i < lastSimple; i++)
                        plist[i] = parametros[i];
                    Type elType = pis[lastSimple].ParameterType.GetElementType();
                    Array pobj = Array.CreateInstance(elType, parametros.Length - lastSimple);
                    for (int i = 0; i < pobj.Length; i++)
                        pobj.SetValue(parametros[i + lastSimple], i);
                    plist[lastSimple] = pobj;
                    parametros = plist;
                }
                return mi.Invoke(o, parametros);
            }
            /// <summary>
            /// LLama a otra función sobrecargada del mismo objeto con los parámetros solicitados en el método parámetro.
            /// </summary>
            /// <param name="o"></param>
            /// <param name="Nombre"></param>
            /// <param name="Attributos"></param>
            /// <returns></returns>
            public static object CallFunction(Object o, string Nombre, Object[] Attributos)
                {
                    // Parameter types come from each argument's runtime type, so a null argument
                    // throws here. A name with no public method of those types leaves method null,
                    // and Invoke throws NullReferenceException.
                    Type[] tipos = (from Attributo in Attributos
                                    select Attributo.GetType()
                                              ).ToArray();

                    MethodInfo method = o.GetType().GetMethod(Nombre, tipos);

                    return method.Invoke(o, Attributos);
                }
            public static object CallFunction(Object o,MethodInfo fi, Dictionary<string,object> parametros)
            {
                ParameterInfo[] pi = fi.GetParameters();
                object[] param = new object[pi.Length];
                try
                {
                    for (int i = 0; i < param.Length; i++)
                    {
                        // Arguments are placed by parameter name, so F(int x, string y) with
                        // {"y":"a","x":1} gets [1,"a"]. A missing key throws KeyNotFoundException,
                        // and the catch switches to positional mode.
                        param[pi[i].Position] = parametros[pi[i].Name];

                    }
                }
                catch //Si no tiene parámetros nominales realiza la llamada con parámetros posicionales en el objecto
                {
                    // The positional fallback passes every dictionary value in the dictionary's
                    // enumeration order, with no conversion, so the count must match the parameter
                    // list.
                    param = new object[parametros.Values.Count];
                    parametros.Values.CopyTo(param, 0);
                }
                return fi.Invoke(o, param);

            }

            public static object CallFunction(Object o, string Nombre, Dictionary<string,object> parametros)
            {
        
               
                // GetMethod by name alone needs a single public method of that name; overloads
                // make it throw AmbiguousMatchException.
                MethodInfo fi = o.GetType().GetMethod(Nombre);
                return CallFunction(o, fi, parametros);
                
            }

            public static bool IsDictionaryFunction(MethodInfo mi)
            {
                ParameterInfo[] pis = mi.GetParameters();
                // Only a method with exactly one parameter of exactly Dictionary<string, object>
                // qualifies; IDictionary or a derived dictionary type does not.
                if (pis.Length != 1) return false;
                return pis[0].ParameterType == typeof(Dictionary<string, object>);
             }

            public static bool IsDictionaryFunction(Object o, string Nombre)
            {

                return IsDictionaryFunction(o.GetType().GetMethod(Nombre));
            }

            public static object CallDictionaryFunction(Object o, string Nombre, Dictionary<string, object> parametros)
            {

                MethodInfo fi = o.GetType().GetMethod(Nombre);
                // The whole dictionary becomes the single argument, unlike CallFunction, which
                // spreads its entries over the parameters.
                if (IsDictionaryFunction(fi))
                    return fi.Invoke(o, new object[] { parametros });
                else throw new Exception("No es una funcion Valida");
            }
        }
    }
}
