/*
 * A saver that can also read iTPAModel collections back from a file.
 */
using PMCode.models;
using System.Collections.Generic;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public interface ITPAModelStorage : ITPAModelSaver
    {
        IEnumerable<iTPAModel> Open(string file);
    }
}
