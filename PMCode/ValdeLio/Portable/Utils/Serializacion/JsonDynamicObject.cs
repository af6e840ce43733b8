using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Telvatia.Portable.Utils.Serialization;

namespace ValdeLio.Portable.Utils.Serializacion
{
    /// <summary>
    /// Objeto que representa el json como objeto dinámico.
    /// </summary>
    public class JsonDynamicObject
    {
        private JObject Raw;

        /// <summary>
        /// Crea un objeto dinámico a partir de un json.
        /// </summary>
        /// <param name="json">Un json el cual queremos tratar.</param>
        public JsonDynamicObject(string json)
        {
            Raw = ObjectSerializer.CreateDynamicObjectFromJson(json);
        }

        /// <summary>
        /// Crea un objeto dinámico vacío.
        /// </summary>
        public JsonDynamicObject()
        {
        }

        /// <summary>
        /// Devuelve un objeto dinámico.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public JsonDynamicObject this[string val]
        {
            get
            {
                var ret = Raw[val];
                return new JsonDynamicObject() { Raw = (JObject)ret };
            }
        }

        /// <summary>
        /// Devuelve un string.
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public string getValue(object val)
        {
            return Raw.Value<string>(val);
        }

        /// <summary>
        /// Devuelve un objeto del tipo gerérico que se le pasa por parámetro.
        /// </summary>
        /// <typeparam name="T">Tipo del objeto a devolver.</typeparam>
        /// <param name="val"></param>
        /// <returns></returns>
        public T getValue<T>(object val)
        {
            // Cuando el campo no existe devuelve el valor del tipo por defecto, en cambio si 
            // es un string devuelve null, ya que al no tener un valor devuelve el mismo.
            if (val == null)
                return default(T);

            return Raw.Value<T>(val);
        }

        /// <summary>
        /// Devuelve un array de object (JsonDynamicObject).
        /// </summary>
        /// <param name="val"></param>
        /// <returns></returns>
        public List<JsonDynamicObject> getArray(string val)
        {
            List<JsonDynamicObject> ret = new List<JsonDynamicObject>();
            foreach (var i in (JArray)Raw[val])
            {
                ret.Add(new JsonDynamicObject() { Raw = (JObject)i });
            }

            return ret;
        }
    }
}
