using Microsoft.CSharp;
using Newtonsoft.Json;
using Telvatia.Utils.Geometry;
using Telvatia.Utils.Metadata;
using System.Dynamic;

namespace PMCode.log
{
}
