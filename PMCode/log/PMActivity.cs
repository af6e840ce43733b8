using Newtonsoft.Json;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using System;
using System.Dynamic;

namespace PMCode.log
{
    /// <summary>
    /// Mining Event or Activity
    /// </summary>
    [Serializable]
    public class PMActivity : PMEvent
    {
    }
}
