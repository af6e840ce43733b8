using System;

namespace System.Security.Cryptography.Adaptation
{
    /// <summary>
    /// Representa una clase con propiedades de algoritmo criptografico de calculo de checkpoint.
    /// </summary>
    internal interface IHashAlgorithm
    {
    }
}
