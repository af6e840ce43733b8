/*
 * Defines a repetition option and an enumerable of element lists that exposes its count, option
 * and index bounds.
 */
using System;
using System.Collections.Generic;

namespace Telvatia.Portable.Utils.Math.Combinatorics
{
    public enum GenerateOption
    {
        WithoutRepetition = 0,
        WithRepetition = 1
    }

    internal interface IMetaCollection<T> : IEnumerable<IList<T>>
    {
        long Count { get; }
        GenerateOption Type { get; }
        int UpperIndex { get; }
        int LowerIndex { get; }
    }
}
