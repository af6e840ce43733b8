/*
 * Reflection helpers that find public methods by name and by whether the given arguments fit,
 * invoke them, read and write public fields and properties (also along dotted paths), create
 * instances and find attributed types and methods. A call by name goes through
 * getCompatibleMethods, which filters overloads with AreParametersCompatible.
 * getParametersDictionary then maps positional arguments to parameter names, and
 * CallFunction(object, MethodInfo, Dictionary) lays that map out by position for Invoke.
 * SetAttributo falls back on this path when no field has the name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Telvatia.Portable.Utils
{
	public class PortableObjectReflection
	{
			/// <summary>
			/// Null fits any parameter type. Otherwise the runtime type must be the type itself,
			/// derive from it or implement it, so no numeric widening applies and an int does not
			/// fit a long.
			/// </summary>
			public static bool Cast(Type tbase, object o)
			{			
				if (o == null)
					return true;
				return (tbase.IsAssignableFrom (o.GetType ()));
			}
			/// <summary>
			/// Matches by parameter name: each parameter needs a key holding a fitting value, extra
			/// keys are ignored, and a parameterless method always fits.
			/// </summary>
			public static bool AreParametersCompatible(MethodInfo mi, Dictionary<string, object> param)
			{
				bool ret = true;
				foreach (ParameterInfo pi in mi.GetParameters()) {
					if (!param.ContainsKey (pi.Name) || !Cast (pi.ParameterType, param [pi.Name]))
						return false;
				}
				return ret;
			}
			public static bool AreParametersCompatible(MethodInfo mi, params object[] param)
			{
				return getParametersDictionary (mi, param) != null;
			}

		/// <summary>
		/// Pairs arguments with parameters by position. A different count or any misfit yields
		/// null, so default and params parameters are never filled in.
		/// </summary>
		public static Dictionary<String, object> getParametersDictionary(MethodInfo mi, params object[] param)
		{
			Dictionary<String, object> ret = new Dictionary<string, object> ();
			ParameterInfo[] parametros = mi.GetParameters ();
			if (parametros.Length != param.Length)
				return null;
			for (int i = 0; i < parametros.Length; i++) {
				if (!Cast (parametros [i].ParameterType, param [i]))
					return null;
				ret [parametros [i].Name] = param [i];
			}
			return ret;
		}
			/// <summary>
			/// GetMethods returns public instance and static methods, inherited ones included, and
			/// Equals compares names case-sensitively.
			/// </summary>
			public static MethodInfo[] getMethodsbyName(Type t, string methodname)
			{
				List<MethodInfo> lmi = new List<MethodInfo> ();
				foreach (MethodInfo mi in t.GetMethods ()) {
					if (mi.Name.Equals (methodname)) {
						lmi.Add (mi);
					}
				}
				return lmi.ToArray ();
			}
			/// <summary>
			/// Every fitting overload is returned. Callers take the first, and GetMethods gives no
			/// guaranteed order, so with several fitting overloads the choice is not fixed.
			/// </summary>
			public static MethodInfo[] getCompatibleMethods(Type t, string methodname, Dictionary<string, object> param)
			{
				List<MethodInfo> lmi = new List<MethodInfo> ();
				foreach (MethodInfo mi in t.GetMethods ()) {
					if (mi.Name.Equals (methodname)) {
						if (AreParametersCompatible (mi, param))
							lmi.Add (mi);
					}
				}
				return lmi.ToArray ();
			}

		public static MethodInfo[] getCompatibleMethods(Type t, string methodname, params object[] param)
		{
			List<MethodInfo> lmi = new List<MethodInfo> ();
			foreach (MethodInfo mi in t.GetMethods ()) {
				if (mi.Name.Equals (methodname)) {
					if (AreParametersCompatible (mi, param))
						lmi.Add (mi);
				}
			}
			return lmi.ToArray ();
		}

		/// <summary>
		/// Pulls the MethodInfo out of a lambda whose body is a single call, such as x =&gt;
		/// x.Foo(1); any other body throws ArgumentException.
		/// </summary>
		public static MethodInfo GetMethodInfo<T>(System.Linq.Expressions.Expression<Action<T>> expression)
		{
			var member = expression.Body as System.Linq.Expressions.MethodCallExpression;

			if (member != null)
				return member.Method;

			throw new ArgumentException ("Expression is not a method", "expression");
		}

		public static Dictionary<string, object> getAtributosdeObjeto(object o)
		{
			return getAtributosdeObjeto (o, false);
		}
		/// <summary>
		/// Reads every public field, skipping constants unless Literal is true.
		/// </summary>
		public static Dictionary<string, object> getAtributosdeObjeto(object o, bool Literal)
		{
			Dictionary<string, object> ret = new Dictionary<string, object> ();
			FieldInfo[] fi = o.GetType ().GetFields ();
			for (int i = 0; i < fi.Length; i++) {
				if (Literal || !fi [i].IsLiteral)
					ret.Add (fi [i].Name, fi [i].GetValue (o));
			}
			return ret;
		}


			/// <summary>
			/// Fills in base-class values first by recursing until the base is Object, then adds
			/// only names not yet present. For a name found at several levels, the value from the
			/// most basic type is kept.
			/// </summary>
			public static Dictionary<string, object> getPropertiesdeObjetoHeredado(object o, Type t)
			{
				Dictionary<string, object> ret = new Dictionary<string, object> ();
				if (t.BaseType != typeof(System.Object)) {
					ret= getPropertiesdeObjetoHeredado(o, t.BaseType);
				}
				PropertyInfo[] atributos = t.GetProperties ();
				for (int i = 0; i < atributos.Length; i++) {
					if (!ret.ContainsKey (atributos [i].Name) && atributos [i].GetIndexParameters ().Length == 0)
						ret.Add (atributos [i].Name, atributos [i].GetValue (o, null));
				}
				return ret;
			}
			public static Dictionary<string, object> getPropertiesdeObjetoHeredado(object o)
			{							
				return getPropertiesdeObjetoHeredado(o, o.GetType());
			}

			public static Type getPropertiesType(Type t, string prop)
			{
				PropertyInfo[] atributos = t.GetProperties ();
				for (int i = 0; i < atributos.Length; i++) {
					if (atributos[i].Name == prop)
						return atributos [i].PropertyType;
				}
				return null;
			}

			public static Dictionary<string, object> getPropertiesdeObjeto(object o)
			{
				Dictionary<string, object> ret = new Dictionary<string, object> ();
				PropertyInfo[] atributos = o.GetType ().GetProperties ();
				for (int i = 0; i < atributos.Length; i++) {
					if (!ret.ContainsKey (atributos [i].Name) && atributos [i].GetIndexParameters ().Length == 0)
						ret.Add (atributos [i].Name, atributos [i].GetValue (o, null));
				}
				return ret;
			}

		public static List<string> getAtributosdeTipo(Type t)
		{
			List<string> ret = new List<string> ();
			FieldInfo[] at = t.GetFields ();
			for (int i = 0; i < at.Length; i++) {
				ret.Add (at [i].Name);
			}
			return ret;
		}

			/// <summary>
			/// Assigns att[i] to the i-th public field in GetFields order, which need not match
			/// declaration order. att must not be longer than the field count, or the indexer
			/// throws IndexOutOfRangeException.
			/// </summary>
			public static object RellenarAtributosObjeto(object o, object[] att)
			{
				FieldInfo[] atributos = o.GetType ().GetFields ();
				for (int i = 0; i < att.Length; i++) {
					atributos [i].SetValue (o, att[i]);
				}
				return o;
			}

		        /// <summary>
		        /// Walks the base-type chain starting with o's own type, so it holds for the type
		        /// itself too; interfaces never match.
		        /// </summary>
		        public static bool HeredaDe(object o, Type t)
		        {
		            Type d = o.GetType();
		            while (d != null)
		            {
		                if (d == t) return true;
		                else d = d.BaseType;
		            }
		            return false;
		        }

			private static bool ExisteAssemblyenlista(AssemblyName a, IEnumerable<AssemblyName> l)
			{
				foreach (AssemblyName a2 in l) {
					if (a.FullName.Equals(a2.FullName))
						return true;
				}
				return false;
			}
			public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Assembly assembly) {
				foreach (Type t in assembly.GetTypes())
				{
					foreach (MethodInfo m in getMethodsbyAttribute<T>(t))
						yield return m;
				}


			}
			public static IEnumerable<MethodInfo> getMethodsbyAttribute<T>(Type t) {
				foreach (MethodInfo method in t.GetMethods())
				{

					if (method.GetCustomAttributes(typeof(T), true).Length > 0)
						yield return method ;

				}
			}
			public static IEnumerable<Type> GetTypesbyAttribute<T>(Assembly assembly)
			{
				foreach(var method in assembly.GetTypes()) {

					if (method.GetCustomAttributes(typeof(T), true).Length > 0)
						yield return method;

				}
			}

			/// <summary>
			/// Only a public field works here. An unknown name makes GetField return null and
			/// GetValue throw NullReferenceException.
			/// </summary>
			public static object GetCampodeObjeto(object o, string campo)
			{
				return o.GetType ().GetField (campo).GetValue (o);
			}

			/// <summary>
			/// Without a public field of that name, it calls set_ plus the name, the compiler's
			/// name for a property setter. If no such method fits valor, nothing is set and no
			/// error is raised.
			/// </summary>
			public static void SetAttributo(object obj, string campo, object valor)
			{
				FieldInfo fi=obj.GetType ().GetField (campo);
				if (fi != null) {
					fi.SetValue (obj, valor);
				} else { // Probamos a llamar a un metodo set_
					CallFunction(obj,"set_"+campo,valor);
				}
		            
			}

		    public static object CrearInstanciadeTipo(string tipo, Assembly ensamblado)
			{
				return CrearInstanciadeTipo (tipo, ensamblado, null);
			}

			/// <summary>
			/// The name must include the namespace. A missing type gives a null Type, and that or
			/// any constructor failure is rethrown as a plain Exception carrying the message and
			/// stack trace. A null parametros, as the two-argument overload passes, selects the
			/// parameterless constructor.
			/// </summary>
			public static Object CrearInstanciadeTipo(string tipo, Assembly ensamblado, params object[] parametros)
			{
				Object ret = null;
				try{
					Type t = ensamblado.GetType (tipo);
					ret= Activator.CreateInstance (t,parametros);
				}catch(Exception e){
					throw new Exception ("El Assembly no esta en el contexto o no es una biblioteca de Clases válida: "+e.Message+"\n"+e.StackTrace);
				}
				return ret;
			}

			

		    /// <summary>
		    /// Enum names are parsed ignoring case. Only enum, Guid and int targets are converted;
		    /// any other type gets the string back unchanged.
		    /// </summary>
		    public static object ConvierteString(string s, Type t)
			{
				if (t.IsEnum) // Devolvemos el objeto 
					return Enum.Parse (t, s, true);
				else if (t == typeof(Guid))
					return new Guid (s);
				else if (t == typeof(int))
					return int.Parse (s);
				return s;
			}

			/// <summary>
			/// Follows a dotted path through public fields only, so "a.b.c" reads field a of o and
			/// then resolves "b.c" on that value. A null link throws NullReferenceException.
			/// </summary>
			public static object GetCampoCompuestodeObjeto(Object o, string Campo)
				{
					string[] cs = Campo.Split ('.');
					switch (cs.Length) {
					case 0:
						return null;						
					case 1:
						return GetCampodeObjeto (o, Campo);
					default:
						return GetCampoCompuestodeObjeto (GetCampodeObjeto (o, cs [0]),string.Join(".",cs,1,cs.Length-1));
					}
	            
				}
				
			/// <summary>
			/// Every step but the last reads a field. The last goes through SetAttributo, so it may
			/// also reach a property setter.
			/// </summary>
			public static void SetCampoCompuestodeObjeto(Object o, string Campo, Object valor)
				{
					string[] cs = Campo.Split ('.');
					switch (cs.Length) {
					case 1:
						SetAttributo (o, Campo, valor);
						return;
					default:
						SetCampoCompuestodeObjeto (GetCampodeObjeto (o, cs [0]), string.Join (".", cs, 1, cs.Length - 1), valor);
						break;
					}
				}
			/// <summary>
			/// Uses the first fitting overload. Null comes back both when none fits and when the
			/// called method returns void.
			/// </summary>
			public static object CallFunction(object o, string Nombre, params object[] Attributos)
				{
					MethodInfo[] mi= getCompatibleMethods(o.GetType(), Nombre, Attributos);
					if(mi.Length>0)
					{
						return CallFunction (o, mi [0], getParametersDictionary(mi[0],Attributos));
					}
					return null;
				}

				/// <summary>
				/// Places each value at its parameter's Position. If a name is missing the lookup
				/// throws, and the catch then passes the dictionary's values in their enumeration
				/// order instead.
				/// </summary>
				public static object CallFunction(object o, MethodInfo fi, Dictionary<string, object> parametros)
				{
					ParameterInfo[] pis = fi.GetParameters ();
					object[] invokeparam = new object[pis.Length];
					try{
					for (int i = 0; i < invokeparam.Length; i++) {
						invokeparam [pis [i].Position] = parametros [pis [i].Name];
					}
					}catch{
						invokeparam = new object[parametros.Values.Count];
						parametros.Values.CopyTo (invokeparam, 0);
					}
					return fi.Invoke (o, invokeparam);
				}
			public static object CallFunction(object o, string Nombre, Dictionary<string,object> parametros)
			{
				MethodInfo[] mi= getCompatibleMethods(o.GetType(), Nombre, parametros);
				if(mi.Length>0)
				{
					return CallFunction (o, mi [0], parametros);
				}
				return null;
			}
		        public static bool IsDictionaryFunction(MethodInfo mi)
		        {
		            ParameterInfo[] pis = mi.GetParameters();
		            if (pis.Length != 1) return false;
		            return pis[0].ParameterType==typeof(Dictionary<string,object>);
		        }
		        /// <summary>
		        /// GetMethod needs the name to identify exactly one public method: overloads throw
		        /// AmbiguousMatchException, and a missing method leads to NullReferenceException.
		        /// </summary>
		        public static bool IsDictionaryFunction(object o, string Nombre)
		        {
		            return IsDictionaryFunction(o.GetType().GetMethod(Nombre));
		        }
				/// <summary>
				/// Hands the whole dictionary to the method as its single argument rather than
				/// spreading it over parameters.
				/// </summary>
				public static object CallDictionaryFunction(object o, string Nombre, Dictionary<string, object> parametros)
				{
			        MethodInfo mi = o.GetType().GetMethod(Nombre);
			        if (IsDictionaryFunction(mi))
					{
						return mi.Invoke(o, new object[]{parametros});
					}
					else
						throw new Exception("No es una funcion Valida");
				}
		}
}
