/*
 * Base for model exporters: subclasses give a name, an extension and Save, and inherit a
 * file-dialog filter and TrySave, which turns any exception from Save into false. Storage
 * subclasses can also read models back with Open.
 */
using PMCode.models;
using System;
using System.Collections.Generic;

namespace PMCode.viewers.tpaviewer.renders.savers
{
    public abstract class BasicTPASaver: ITPAModelSaver
    {
        public abstract string Name { get; }
        public abstract string Extension { get; }
        public string Filter { 
            get {
                // For example, Name "Zip TPA" with Extension ".tpa.zip" gives "Zip TPA (*.tpa.zip)
                // | *.tpa.zip".
                return Name + " (*" + Extension + ") | *" + Extension;
            } 
        }
        public abstract void Save(string file, IEnumerable<iTPAModel> tpas);

        public virtual bool TrySave(string file, IEnumerable<iTPAModel> tpas)
        {
            try
            {
                Save(file, tpas);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }

    public abstract class BasicTPAStorage : BasicTPASaver, ITPAModelStorage
    {
        public abstract IEnumerable<iTPAModel> Open(string file);
    }
}
