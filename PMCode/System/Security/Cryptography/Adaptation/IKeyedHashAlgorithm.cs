using System;
using System.Security.Cryptography;

namespace System.Security.Cryptography.Adaptation
{
    /// <summary>
    /// Representa una clase con propiedades de algoritmo criptografico de calculo de checkpoint
    /// por medio de llave.
    /// </summary>
    internal interface IKeyedHashAlgorithm : IHashAlgorithm, IDisposable
    {
        /// <summary>
        /// Sets the key used by the keyed hash; it also brings in IDisposable for cleanup.
        /// </summary>
        void SetKey(Byte[] key);
    }
}
