using Newtonsoft.Json;
using PMCode.log;
using PMCode.utils.math;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using System;
using System.Collections.Generic;
using System.Drawing;

//Para todo lo que tenga que ver con las convenciones de los atributos utilizados
namespace PMCode.models.tpa.attributes
{
    /// <summary>
    /// Use notes:
    /// 
    ///In templates try to use pmlog when possible.
    ///CaseNumber should have a valid pmlog or inferrer data.
    ///Rest constants shoud overrride inferrers and cases, but should not be saved into the template instances.
    /// </summary>

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class PMLogAttribute : MetaDataAttribute<IPMLog>
    {
        public PMLogAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change). It also parse to VariableStats.
    /// </summary>
    public class ActivityDurationAttribute : MetaDataAttribute<VariableStats>
    {
        public ActivityDurationAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class CaseNumberAttribute : MetaDataAttribute<int>
    {
        public CaseNumberAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class ColorAttribute : MetaDataAttribute<Color>
    {
        public ColorAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class ClassAttribute : MetaDataAttribute<string>
    {
        public ClassAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class DateTimeAttribute : MetaDataAttribute<DateTime>
    {
        public DateTimeAttribute(MetaDataCollection md) : base(md)
        {
        }
    }


    /// <summary>
    /// Proxy class for clear typing of class attribute (access or change)
    /// </summary>
    public class ExecutionsNumberAttribute : MetaDataAttribute<double>
    {
        public ExecutionsNumberAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    public class ResultsAttribute : MetaDataAttribute<Dictionary<Guid, HashSet<string>>>
    {
        public ResultsAttribute(MetaDataCollection md) : base(md)
        {
        }
    }

    public class AttributesHelper
    {
    }
}
