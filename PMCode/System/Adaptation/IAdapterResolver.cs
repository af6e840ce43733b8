using System;

namespace System.Adaptation
{
    /// <summary>
    /// Provee acceso a una colección de adaptadores utilizados por el motor de serialización
    /// para serializar/deserializar dinámicamente cualquier objeto u objetos utilizados por el
    /// programa sin necesidad de restringir al uso explícito de tipos "serializables".
    /// </summary>
    internal interface IAdapterResolver
    {
        /// <summary>
        /// Resuelve el adaptador del tipo especificado.
        /// </summary>
        /// <param name="type">Un tipo para el que el adaptador provee serialización/deserialización.</param>
        /// <returns>El adaptador del tipo especificado.</returns>
        Object Resolve(Type type);
    }
}
