using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Runtime.Remoting;

namespace Telvatia.Windows.Utils.Reflection {
    public class ObjectReflection2 {

        public static MethodInfo GetMethodInfo<T>(Expression<Action<T>> expression) {
            var member = expression.Body as MethodCallExpression;

            if (member != null)
                return member.Method;

            throw new ArgumentException("Expression is not a method", "expression");
        }
    /**
     * Recuperar una lista de Métodos
     * @param Tipo
     * @return Lista de Métodos de un tipo
     */
        public static List<MethodInfo> getMetodosdeTipo(Type t) {
            List<MethodInfo> metodos = new List<MethodInfo>();
            metodos.AddRange(t.GetMethods());
            return metodos;
        }


        /**
         * Recuperar los atributos no literales de un objeto
         * @param Objeto
         * @return Lista de atributos
         */
        public static Dictionary<string, object> getAtributosdeObjeto(Object o) {
            return getAtributosdeObjeto(o, false);
        }

        /**
         * Recuperar los atributos de un objeto
         * @param Objeto
         * @param True si quiere los atributos literales
         * @return Lista de atributos
         */
        public static Dictionary<string, Object> getAtributosdeObjeto(Object o, bool Literal) {
            Dictionary<string, Object> atributos = new Dictionary<string, Object>();
            FieldInfo[] fields = o.GetType().GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                // Literal fields are const fields. GetValue returns their compile-time value, and
                // the object plays no part.
                if (Literal || !fields[i].IsLiteral)
                    atributos.Add(fields[i].Name, fields[i].GetValue(o));
            }

            return atributos;
        }

        public static Dictionary<string, Object> getPropertiesdeObjetoHeredado(Object o, Type t)
        {
            Dictionary<string, Object> atributos = new Dictionary<string, Object>();
            // Recurses to the top of the hierarchy first, so base-class values occupy their names
            // before derived ones. The ContainsKey check then skips names already added.
            // t.GetProperties already includes inherited public properties, so each level adds
            // nothing beyond the ones that level itself declares.
            if (t.BaseType != null && t.BaseType != typeof(Object))
            {
                atributos = getPropertiesdeObjetoHeredado(o, t.BaseType);
            }

            PropertyInfo[] fields = t.GetProperties();

            for (int i = 0; i < fields.Length; i++)
            {
                if(!atributos.ContainsKey(fields[i].Name) && fields[i].GetIndexParameters().Length == 0)
                    atributos.Add(fields[i].Name, fields[i].GetValue(o));
            }

            return atributos;
        }


        public static Dictionary<string, object> getPropertiesdeObjetoHeredado(object o)
        {
            return getPropertiesdeObjetoHeredado(o, o.GetType());
        }

        public static Type getPropertiesType(Type t, string prop)
        {
            PropertyInfo[] fields = t.GetProperties();

            for (int i = 0; i < fields.Length; i++)
            {
                if (fields[i].Name == prop)
                    return fields[i].PropertyType;
            }

            return null;
        }

        public static Dictionary<string, object> getPropertiesdeObjeto(object o)
        {
            Dictionary<string, Object> atributos = new Dictionary<string, Object>();
           

            PropertyInfo[] fields = o.GetType().GetProperties();

            for (int i = 0; i < fields.Length; i++)
            {
                if (!atributos.ContainsKey(fields[i].Name) && fields[i].GetIndexParameters().Length == 0)
                    atributos.Add(fields[i].Name, fields[i].GetValue(o));
            }

            return atributos;
        }









        /**
         * Crear un objeto desde un tipo
         * @param Valores a rellenar en el objeto
         * @return Objeto creado
         */
        public static T CrearObjeto<T>(Dictionary<string, object> fields) {
            // Resolves T by its full name through CrearInstanciadeTipo(string). Because that
            // overload returns null on failure, a failed lookup surfaces as a
            // NullReferenceException inside SetAttributo. T also needs a parameterless
            // constructor.
            object o = CrearInstanciadeTipo(typeof(T).ToString());

            foreach (string field in fields.Keys)
            {
                // Each key is tried as a public field first, then as a property setter. Example:
                // {"Name":"x"} assigns a Name field if one exists, otherwise calls set_Name("x").
                SetAttributo(o, field, fields[field]);
            }

            return (T)o;

        }

        /**
         * Recuperar los atributos de un tipo
         * @param Tipo
         * @return Lista de atributos
         */
        public static List<string> getAtributosdeTipo(Type t) {
            List<string> atributos = new List<string>();
            FieldInfo[] fields = t.GetFields();

            for (int i = 0; i < fields.Length; i++)
            {
                atributos.Add(fields[i].Name);
            }
            return atributos;
        }




        /**
         * Setear los atributos de un objeto en orden
         * @param Objeto en el que vamos a rellenar los atributos
         * @param Lista de atributos
         * @return Objeto ya rellenado
         */
        public static object RellenarAtributosObjeto(object o, object[] att) {
            // Fields are assigned by index in GetFields order, and reflection does not guarantee
            // that order. If att holds more items than the type has public fields, this throws
            // IndexOutOfRangeException.
            FieldInfo[] fields = o.GetType().GetFields();

            for (int i = 0; i < att.Length; i++)
            {
                fields[i].SetValue(o, att[i]);
            }
            return o;
        }






        /**
         * Si "o" hereda de la clase "t"
         * @param objeto o
         * @param tipo t
         * @return True si o hereda de t
         */
        public static bool HeredaDe(Object o, Type t) {
            Type ot = o.GetType();
            // Walks only the base-class chain, so an interface passed as t always yields false.
            // Passing o's own type returns true.
            for (Type temp = ot; temp != null; temp = temp.BaseType)
            {
                if (temp == t)
                    return true;
            }
            return false;
        }



        /**
         * Recuperar los tipos de todos los Assemblies del contexto
         * @return Lista de todos los tipos
         */
        public static IEnumerable<TypeInfo> getAllTypes()
        {

            AppDomain domain = AppDomain.CurrentDomain;
            foreach (var assembly in domain.GetAssemblies())
            {
                foreach (var t in assembly.DefinedTypes)
                {
                    yield return t;
                }

            }

        }

        public static IEnumerable<TypeInfo> getAllTypesbyAttributeType<T>()
        {
            foreach (var t in getAllTypes())
            {
                // Matches the exact attribute type only, with no subclasses and no inheritance
                // from a base class. The other attribute searches use GetCustomAttributes(...,
                // true), which also matches subclasses.
                int cuenta = t.CustomAttributes.Where(a => a.AttributeType == typeof(T)).Count();

                if (cuenta > 0)
                    yield return t;
            }
        }


        public static T getCustomAttibuteFromType<T>(TypeInfo t) where T : System.Attribute
        {
            return t.AsType().GetCustomAttribute<T>(true);
        }


        /**
         * Recuperar un tipo desde el contexto
         * @param nombre del tipo
         * @return tipo
         */
        public static Type RecuperarTipodeContexto(string tipo) {
            Assembly[] ams = AppDomain.CurrentDomain.GetAssemblies();
            foreach (Assembly am in ams)
            {
                Type tipoenum = am.GetType(tipo);
                if (tipoenum != null)
                    return tipoenum;
            }
            return null;
        }


        /**
         * Dado un Assembly se verifica que este en el Contexto, si no lo está lo carga
         * @param Assembly name
         * @return Assembly si no se encuentra devuelve null
         */
        public static Assembly GetAssemblyFromAssemblyName(AssemblyName name)
        {
            try
            {
                // Prefers an already loaded assembly with the exact same full name. Otherwise it
                // loads one, and any load failure turns into a null result.
                foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
                {
                    if (a.FullName.Equals(name.FullName))
                        return a;
                }
                return Assembly.Load(name);
            }
            catch
            {
                return null;
            }
        }

        /**
         * Verificar si existe el Assembly en la lista
         * @param Assemblyname
         * @param lista
         * @return true si está en la lista
         */
        private static bool ExisteAssemblyenlista(AssemblyName a, IEnumerable<AssemblyName> l)
        {
            foreach (AssemblyName b in l)
                if (a.FullName.Equals(b.FullName))
                    return true;
            return false;
        }


        /**
         * Verifica si un proyecto pertenece al GAC
         * @param Name
         * @return true si pertenece
         */
        public static Boolean IsAssemblyInGAC(AssemblyName amb)
        {
            try
            {
                return GetAssemblyFromAssemblyName(amb).GlobalAssemblyCache;
            }
            catch
            {
                return false;
            }
        }
        /**
       * Recuperar los metodos de una Clase que tiene un Atributo en concreto
       * @param el Atributo
       * @return Lista de los Metodos que contienen el atributo
       */

        public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>()
        {

            foreach(Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (MethodInfo m in getMethodsbyAttribute<T>(a))
                {
                    yield return m;
                }
            }
        }

        /**
         * Recuperar los metodos de una Clase que tiene un Atributo en concreto
         * @param el Atributo
         * @return Lista de los Metodos que contienen el atributo
         */
        public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Assembly assembly)
        {

            // Assembly.GetTypes throws ReflectionTypeLoadException if any type in the assembly
            // fails to load, which stops the whole enumeration.
            foreach (Type t in assembly.GetTypes())
            {
                foreach (MethodInfo m in getMethodsbyAttribute<T>(t))
                {
                    yield return m;
                }
            }


        }

        /**
         * Recuperar los metodos de una Clase que tiene un Atributo en concreto
         * @param el Atributo
         * @return Lista de los Metodos que contienen el atributo
         */
        public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Type t)
        {
            foreach (MethodInfo m in t.GetMethods())
            {
                if (m.GetCustomAttributes(typeof(T), true).Length > 0)
                    yield return m;
            }
        }


        public static IEnumerable<Type> GetTypesbyAttribute<T>()
        {
            foreach (Assembly a in System.AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach(Type l in GetTypesbyAttribute<T>(a))
                {
                    yield return l;
                }
            }
        }

        public static IEnumerable<Type> GetTypes<T>()
        {
            return GetTypes(typeof(T));
        }


        public static IEnumerable<Type> GetTypes(Type t)
        {
            // Includes t itself, and interfaces or abstract types assignable to it. GetTypes is
            // evaluated lazily, per assembly, as the result is enumerated.
            return AppDomain.CurrentDomain.GetAssemblies()
    .SelectMany(s => s.GetTypes())
    .Where(p => t.IsAssignableFrom(p));
        }


        /**
        * Recuperar las Clases que tiene un Atributo en concreto
        * @param el Atributo
        * @return Lista de los Tipos que contienen el atributo
        */
        public static IEnumerable<Type> GetTypesbyAttribute<T>(Assembly assembly)
        {


            foreach (Type m in assembly.GetTypes())
            {
                if (m.GetCustomAttributes(typeof(T), true).Length > 0)
                    yield return m;
            }

        }

        /**
         * Dada un Assembly recuperar toda su estructura de Assemblies de los que depende
         * @param Assembly torecover
         * @param Lista de antiguas dependencias
         * @return Lista de Assemblies de los cuales depende
         */
        public static List<AssemblyName> RecuperaListaDependencias(Assembly a, List<AssemblyName> lista)
        {

            // lista is both the accumulator and the visited set. Names go in before recursing, so
            // reference cycles end. GAC assemblies and their dependencies are never added.
            foreach (AssemblyName an in a.GetReferencedAssemblies())
            {
                if (!ExisteAssemblyenlista(an, lista))
                {
                    // IsAssemblyInGAC may load the assembly as a side effect. An unloadable name
                    // counts as not in the GAC and is still added to lista.
                    if (!IsAssemblyInGAC(an))
                    {
                        lista.Add(an);
                        Assembly b = GetAssemblyFromAssemblyName(an);
                        if (b != null)
                            RecuperaListaDependencias(b, lista);
                    }
                }
            }
            return lista;
        }



        /**
         * Crear una instancia de una Clase
         * @param tipo que quiero instanciar
         * @return Instancia del objeto
         */
        public static object CrearInstanciadeTipo(string tipo) {

            object instancia = null;
            // Type.GetType only searches the calling assembly and the core library unless given an
            // assembly-qualified name. The loop over loaded assemblies covers the other cases.
            Type tipoenum = Type.GetType(tipo);
            if (tipoenum == null)
                tipoenum = RecuperarTipodeContexto(tipo);

            try
            {
                // When neither lookup finds the type, tipoenum is null. The NullReferenceException
                // falls into the catch, so the method returns null rather than throwing.
                ObjectHandle oh = Activator.CreateInstanceFrom(tipoenum.Assembly.Location, tipo);
                instancia = oh.Unwrap();
            }
            catch (Exception)
            {
                return null;
            }


            return instancia;

        }


        /**
        * Recuperar un campo de otro objeto
        * @param Objeto del cual quieres recuperar el atributo
        * @param nombre del atributo
        * @return el valor del objeto
        */
        public static Object GetCampodeObjeto(Object o, string campo) {
            Type objType = o.GetType();
            // Only public instance fields are found. An unknown name makes GetField return null,
            // so GetValue throws NullReferenceException.
            return objType.GetField(campo).GetValue(o);
        }

        /**
  * Setear un atributo a un objeto
  * @param Objeto
  * @param campo
  * @param valor
  */
        public static void SetAttributo(object obj, string campo, object valor) {
            FieldInfo fi = obj.GetType().GetField(campo);
            if (fi != null)
            {
                fi.SetValue(obj, valor);
            }
            else
            {
                // The fallback calls the property setter by its compiler-generated name. A null
                // valor is assigned through the property directly, since its type can't be resolved.
                if (valor == null)
                    obj.GetType().GetProperty(campo).SetValue(obj, null);
                else
                    CallFunction(obj, "set_" + campo, new object[] { valor });
            }
        }





        public static void setProperty(object obj, string campo, object valor) {
            PropertyInfo pi = obj.GetType().GetProperty(campo);
            if (null != pi && pi.CanWrite)
            {
                pi.SetValue(obj, valor);
            }
        }

        public static object getProperty(object obj, string campo)
        {
            PropertyInfo pi = obj.GetType().GetProperty(campo);
            if (null != pi && pi.CanRead)
            {
                return pi.GetValue(obj);
            }
            return null;
        }


        /**
         * Crear una instancia de una Clase
         * @param tipo que quiero instanciar
         * @param Assembly donde se encuentra
         * @return Instancia del objeto
         */
        public static object CrearInstanciadeTipo(string tipo, System.Reflection.Assembly ensamblado) {
            return CrearInstanciadeTipo(tipo, ensamblado, (object[])null);
        }

        /**
         * Crear una instancia de una Clase con parametros
         * @param tipo que quiero instanciar
         * @param parámetros
         * @return Instancia del objeto
         */
        public static object CrearInstanciadeTipo(string tipo, params object[] parametros)
        {
            Assembly ensamblado;
            // A type not found in any loaded assembly gives a null type, so .Assembly throws
            // NullReferenceException before the try in the called overload.
            ensamblado = RecuperarTipodeContexto(tipo).Assembly;
            return CrearInstanciadeTipo(tipo, ensamblado, parametros);
        }


        /**
         * Crear una instancia de una Clase con parametros
         * @param tipo que quiero instanciar
         * @param assembly donde se encuntra el tipo
         * @param parámetros
         * @return Instancia del objeto
         */
        public static object CrearInstanciadeTipo(string tipo, Assembly ensamblado, params object[] parametros)
        {
            object instancia = null;

            try
            {
                Type t = ensamblado.GetType(tipo);
                instancia = Activator.CreateInstance(t, parametros);

            }
            catch (Exception e)
            {
                // Every failure, including a missing constructor, is rethrown as a plain
                // Exception. The inner exception object is dropped and only its message and stack
                // trace are kept.
                throw new Exception("El Assembly no esta en el contexto o no es una biblioteca de Clases válida: " + e.Message + "\n" + e.StackTrace);
            }


            return instancia;
        }

        /**
         * Convierte un string a un determinado tipo
         * @param String
         * @param Tipo
         * @return Objeto convertido
         */
        public static Object ConvierteString(String s, Type t) {
            // Enum.Parse accepts names or numeric strings and is case-sensitive. Types other than
            // enum, Guid and int get the string back unchanged.
            if (t.IsEnum)
                return Enum.Parse(t, s);
            else if (t == typeof(Guid))
                return new Guid(s);
            else if (t == typeof(int))
                return int.Parse(s);
            return s;
                
        }

        /**
         * Recuperar un campo de otro objeto con ruta convertida
         * @param Objeto del cual quieres recuperar el atributo
         * @param nombre del atributo
         * @return el valor del objeto
         */
        public static object GetCampoCompuestodeObjeto(object o, string Campo) {
            // Split never returns an empty array, so case 0 is never reached. An empty Campo
            // reaches case 1 with "".
            string[] names = Campo.Split('.');

            switch (names.Length)
            {
                case 0:
                    return null;
                case 1:
                    return GetCampodeObjeto(o, Campo);
                default:
                    // Recurses one segment at a time. Example: "A.B.C" reads field A, then
                    // resolves "B.C" on the value. A null intermediate value throws on its GetType
                    // call.
                    return GetCampoCompuestodeObjeto(GetCampodeObjeto(o, names[0]), string.Join(".", names, 1, names.Length - 1));
            }
        }

        /**
         * Setear un campo de un objeto con ruta convertida
         * @param Objeto a setear el campo
         * @param nombre del atributo
         * @param valor del atributo
         */
        public static void SetCampoCompuestodeObjeto(object o, string Campo, object valor) {
            string[] names = Campo.Split('.');
            switch (names.Length) {
                case 1:
                    SetAttributo(o, Campo, valor);
                    break;
                default:
                    // Only the last segment is assigned, and every earlier one is read as a field.
                    // If an intermediate field holds a struct, it is read as a boxed copy, so the
                    // assignment doesn't reach the original.
                    SetCampoCompuestodeObjeto(GetCampodeObjeto(o, names[0]), string.Join(".", names, 1, names.Length - 1), valor);
                    break;
                }
        }

        /**
         * Llamar a la funcion de un objeto
         * @param Mehtodoinfo que representa la función
         * @param lista de parámetros
         * @return objeto devuelto
         */
       
        public static object CallFunction(MethodInfo mi, object[] parametros) {

            object instance = CrearInstanciadeTipo(mi.ReflectedType.ToString());
            if (instance == null)
                return mi.Invoke(null, parametros);
            return CallFunction(instance, mi.Name, parametros);

        }
        
        public static object CallFunctionWithParams(MethodInfo mi, object[] parametros)
        {

            // Creates a fresh instance through the single-string overload. If the type can't be
            // instantiated, instance is null, which only works if mi is static.
            object instance = CrearInstanciadeTipo(mi.ReflectedType.ToString());
            var methodparameters = mi.GetParameters();
            var containsParamsParameter = false;

            if (methodparameters.Length > 0)
                containsParamsParameter = methodparameters[methodparameters.Length - 1].GetCustomAttributes(typeof(ParamArrayAttribute), false).Length > 0;

            

            // Without a params parameter, parametros goes to Invoke unchanged, so it must already
            // match the parameter count.
            if (containsParamsParameter)
            {
                // Packs the trailing arguments into the params array. Example: for M(int a, params
                // string[] rest) called with {1, "x", "y"}, lastParameterIndex is 1, the new array
                // holds "x" and "y", and the call passes {1, ["x","y"]}.
                var lastParameterIndex = methodparameters.Length - 1;
                var newParameters = new object[methodparameters.Length];

                // This copy assumes parametros has at least lastParameterIndex entries. With
                // fewer, parametros[index] throws IndexOutOfRangeException.
                for (var index = 0; index < lastParameterIndex; ++index)
                {
                    newParameters[index] = parametros[index];
                }

                var type = methodparameters[lastParameterIndex].ParameterType.GetElementType();
                // With exactly lastParameterIndex arguments the params array has length zero. With
                // fewer, the negative length makes Array.CreateInstance throw.
                var newParamsParameter = Array.CreateInstance(type, parametros.Length - lastParameterIndex);

                for (var index = 0; index < newParamsParameter.Length; ++index)
                {
                    newParamsParameter.SetValue(parametros[lastParameterIndex + index], index);
                }

                newParameters[lastParameterIndex] = newParamsParameter;
                parametros = newParameters;
            }



            return mi.Invoke(instance, parametros);

        }



        /**
         * Llamar a la funcion de un objeto
         * @param Objeto a utilizar la funcion
         * @param Nombre de la función
         * @param lista de atributos
         * @return objeto devuelto
         */
        public static object CallFunction(object o, string Nombre, object[] Attributos) {

            // Overload resolution uses the runtime type of each argument. A null element throws
            // NullReferenceException here, and a declared type that is a base class or an
            // interface of the argument gives no exact match.
            Type[] tipos = Attributos.Select(a => a.GetType()).ToArray();
            MethodInfo Func = o.GetType().GetMethod(Nombre, tipos);
            // If no method matched, Func is null and this line throws NullReferenceException.
            return Func.Invoke(o, Attributos);

        }


        /**
         * Llamar a la funcion de un objeto
         * @param Objeto a llamar la función
         * @param Método a invocar
         * @param diccionario de parametros con nombre y clave
         * @return objeto devuelto
         */
        public static object CallFunction(object o, System.Reflection.MethodInfo fi, Dictionary<string, object> parametros) {
            System.Reflection.ParameterInfo[] infos = fi.GetParameters();
            Object[] oo = new Object[infos.Length];

            try
            {

                // Fills each slot by parameter name, so dictionary order doesn't matter. Example:
                // for M(int a, string b) and {"b":"x","a":1}, oo becomes {1,"x"}.
                for (int i = 0; i < oo.Length; i++)
                {
                    oo[infos[i].Position] = parametros[infos[i].Name];
                }
            }
            catch
            {
                // This fallback runs when a name is missing from the dictionary
                // (KeyNotFoundException). It then passes the values in the dictionary's
                // enumeration order, positionally, whatever their keys are.
                oo = new object[parametros.Values.Count];
                parametros.Values.CopyTo(oo, 0);
            }

            return fi.Invoke(o, oo);
        }


        /**
         * Llamar a la funcion de un objeto
         * @param Objeto a llamar la función
         * @param Nombre de la función
         * @param diccionario de parametros con nombre y clave
         * @return objeto devuelto
         */
        public static object CallFunction(object o, string Nombre, Dictionary<string, object> parametros) {
            // GetMethod(string) throws AmbiguousMatchException when the name is overloaded, and
            // returns null when the name is absent.
            System.Reflection.MethodInfo fi = o.GetType().GetMethod(Nombre);
            return CallFunction(o, fi, parametros);
        }

        /**
         * Identificar si el Método es una función para guardar datos
         * Será una función con un parámetro
         * @Param1: Representación en objeto de la función
         * @return: Es una función de datos?
         */
        public static bool IsDictionaryFunction(MethodInfo mi) {
            ParameterInfo[] pi = mi.GetParameters();
            // Only methods with exactly one parameter of type Dictionary<string, object> qualify.
            // A derived dictionary type does not match.
            if (pi.Length != 1)
                return false;
            return pi[0].ParameterType == typeof(Dictionary<string, object>);

        }

        /**
         * Identificar si el Método es una función para guardar datos
         * Será una función con un parámetro
         * @Param1: El objeto del que queremos saber si su método es una función
         * @Param2: El nombre de la función a invocar
         * @return: Es una función de datos?
         */
        public static bool IsDictionaryFunction(object o, string Nombre)
        {
            // A null MethodInfo from an unknown name throws NullReferenceException inside the
            // called overload.
            return IsDictionaryFunction(o.GetType().GetMethod(Nombre));
        }

        /**
         * Llamar a la función que guarda datos en otro objeto y lleva como parámetro un diccionario
         * Dictionary<String, Object>
         * @Param1: El objeto del que queremos saber si su método es una función
         * @Param2: El nombre de la función a invocar
         * @Param3: El Diccionario de valores a utilizar
         * @return: El objeto que devuelve la función
         */
        public static object CallDictionaryFunction(object o, string Nombre, Dictionary<string, object> parametros)
        {
            MethodInfo mi = o.GetType().GetMethod(Nombre);
            if (IsDictionaryFunction(mi))
            {
                Object[] OP = new object[1];
                OP[0] = parametros;
                return mi.Invoke(o, OP);
            }
            else
                throw new Exception("No es una funcion Valida");
        }



    }


}
