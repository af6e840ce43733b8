using System;

namespace System
{
    /// <summary>
    /// Unlike System.ICloneable, Clone returns void, so any copy comes through side effects.
    /// </summary>
    public interface ICloneable
    {
        //
        // Summary:
        //     Creates a new object that is a copy of the current instance.
        void Clone();
    }
}
