/*
 * Contract for a named file format that writes iTPAModel collections; TrySave reports success as a
 * boolean.
 */
using PMCode.models;
using System.Collections.Generic;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public interface ITPAModelSaver
    {
        string Name { get; }
        string Extension { get; }
        string Filter { get; }
        bool TrySave(string file, IEnumerable<iTPAModel> tpas);
    }
}
