/*
 * Contract for a source that supplies a sequence of IPMLog logs.
 */
using PMCode.log;
using System.Collections.Generic;

namespace telvatia.pmapp
{
    public interface IPMAppFactory
    {
        IEnumerable<IPMLog> getLog();

    }
}
