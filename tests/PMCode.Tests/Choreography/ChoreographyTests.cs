using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Telvatia.Portable.Choreography;
using Telvatia.Portable.Choreography.Message;
using Telvatia.Portable.Choreography.Serializator.XSDType;
using Telvatia.Windows.BasicServices.Choreography;
using Telvatia.Windows.BasicServices.Choreography.DeclarativeComponents;
using Telvatia.Windows.BasicServices.Choreography.ServicesProxy;
using Telvatia.Windows.Utils.Choreography.Message;
using Telvatia.Windows.Utils.Net;
using Xunit;

namespace PMCode.Tests.Choreography
{
    public interface IGreeter
    {
        string Greet(string name);
        string Shout(string name);
    }

    public interface IPinged
    {
        void Ping(string from);
    }

    public class Greeter : BasicService, IGreeter
    {
        public string Greet(string name) { return "hola " + name; }
        public string Shout(string name) { return name.ToUpper(); }
    }

    public class Pinged : BasicService, IPinged
    {
        public static ConcurrentBag<string> Calls = new ConcurrentBag<string>();
        public string Tag = "?";
        public void Ping(string from) { Calls.Add(Tag + ":" + from); }
    }

    [Collection("Choreography")]
    public class ChoreographyTests
    {
        static void WaitFor(Func<bool> cond)
        {
            for (int i = 0; i < 500 && !cond(); i++) Thread.Sleep(10);
        }

        [Fact]
        public void RegisteredServiceAnswersThroughTypedProxy()
        {
            using var env = new TestEnvironment();
            env.AddService("greeter", new Greeter());
            env.Start();

            Assert.Equal("hola Ana", new SingletonProxy<IGreeter>().Proxy.Greet("Ana"));
        }

        [Fact]
        public void CallToUnpublishedMethodIsRefused()
        {
            using var env = new TestEnvironment();
            env.AddService("greeter", new Greeter(), "Greet");
            env.Start();

            var proxy = new SingletonProxy<IGreeter>().Proxy;
            Assert.Equal("hola B", proxy.Greet("B"));
            Assert.Equal("ERROR: Service Unreachable or Unauthorized Call", proxy.Shout("b"));
        }

        [Fact]
        public void MulticastProxyReachesEveryMatchingService()
        {
            using var env = new TestEnvironment();
            Pinged.Calls = new ConcurrentBag<string>();
            env.AddService("p1", new Pinged { Tag = "1" });
            env.AddService("p2", new Pinged { Tag = "2" });
            env.AddService("greeter", new Greeter());
            env.Start();

            new MulticastProxy<IPinged>().Proxy.Ping("x");
            WaitFor(() => Pinged.Calls.Count >= 2);

            Assert.Equal(new[] { "1:x", "2:x" }, Pinged.Calls.OrderBy(c => c));
        }

        [Fact]
        public void DeclaredServiceIsCreatedInLevelOrderAndAnswers()
        {
            string config = @"<Choreography><Settings><MaxThreads>bad</MaxThreads><HotLoading>true</HotLoading></Settings><Services>
  <Service name='second' id='@MACHINENAME.second' enabled='true' level='2'><class name='PMCode.Tests.Choreography.Pinged'/></Service>
  <Service name='off' id='@MACHINENAME.off' level='0'><class name='PMCode.Tests.Choreography.Pinged'/></Service>
  <Service name='greet' id='@MACHINENAME.greetsrv' enabled='true' level='1'>
    <class name='PMCode.Tests.Choreography.Greeter'><property name='MetodosAccesibles' value='@DECLARINGTYPES'/></class>
  </Service></Services></Choreography>";
            var handler = new ChoreographyConfigFileHandler(config);

            Assert.Equal("Chor.1", handler.IdCoreografo);
            Assert.Equal(500, handler.MaxThreads);
            Assert.Equal(500, handler.MinThreads);
            Assert.True(handler.HotLoading);
            Assert.Equal(new[] { "./" }, handler.ClassPath);
            Assert.Equal(new[] { "greet", "second" }, handler.Servicios.Keys);
            Assert.Equal(Localhost.getLocalMachineName() + ".greetsrv", ((DeclarativeService)handler.Servicios["greet"]).id);

            using var env = new TestEnvironment(config);
            env.Start();
            Assert.Equal("hola C", new SingletonProxy<IGreeter>().Proxy.Greet("C"));
        }

        [Fact]
        public void DeclaredProcessIsRestartedAndEndedThroughNewComponentsOfItsDeclaration()
        {
            using var tmp = new TempFolder();
            string pids = tmp.File("pids");
            string script = tmp.File("run.sh", "#!/bin/sh\necho $$ >> " + pids + "\nexec sleep 60\n");
            System.IO.File.SetUnixFileMode(script, System.IO.UnixFileMode.UserRead | System.IO.UnixFileMode.UserExecute);
            var doc = new System.Xml.XmlDocument();
            doc.LoadXml("<Process name='proc' enabled='true' path='" + script + "'/>");
            Func<int> started = () => System.IO.File.Exists(pids) ? System.IO.File.ReadAllLines(pids).Length : 0;
            Func<string, bool> gone = id => { try { return System.Diagnostics.Process.GetProcessById(int.Parse(id)).HasExited; } catch (ArgumentException) { return true; } };

            DeclarativeComponentManager.InicializarDeclarativeComponents(null, doc);
            WaitFor(() => started() == 1);
            DeclarativeComponentManager.ReiniciarDeclarativeComponent(null, doc);
            WaitFor(() => started() == 2);
            string[] ids = System.IO.File.ReadAllLines(pids);
            WaitFor(() => gone(ids[0]));
            Assert.True(gone(ids[0]));
            Assert.False(gone(ids[1]));

            DeclarativeComponentManager.EliminarDeclarativeComponent(null, doc);
            WaitFor(() => gone(ids[1]));
            Assert.True(gone(ids[1]));
        }

        [Fact]
        public void ConfigWithRepeatedNameDropsEveryService()
        {
            var handler = new ChoreographyConfigFileHandler(@"<Choreography><Services>
  <Service name='a' id='x.a' enabled='true'><class name='C'/></Service>
  <Service name='a' id='x.b' enabled='true'><class name='C'/></Service></Services></Choreography>");
            Assert.Empty(handler.Servicios);
        }
    }

    public class MessageTests
    {
        [Fact]
        public void AnswerCarriesResultUnderMethodResult()
        {
            var req = new XFIPAMSG("a.b", "c.d", XFIPAMSGTipoProtocolo.request, "Sum", new Dictionary<string, object> { { "x", 1 } });
            var answer = req.Contenido.CrearRespuesta(3);

            Assert.Equal("SumResponse", answer.metodo);
            Assert.Equal(3, answer.parametros["SumResult"]);
            Assert.Equal(3, answer.RecuperarRespuesta());
            Assert.Null(req.Contenido.CrearRespuesta(null).RecuperarRespuesta());
        }

        [Theory]
        [InlineData(false, false)]
        [InlineData(true, true)]
        public void JsonCodifierRoundTripsMessage(bool compressed, bool encrypted)
        {
            var codifier = new JsonXFIPAMSGCodifier(compressed, encrypted) { key = System.Text.Encoding.UTF8.GetBytes("clave del canal") };
            var msg = new XFIPAMSG("a.b", "c.d", XFIPAMSGTipoProtocolo.request, "Sum", new Dictionary<string, object> { { "x", 2.5 }, { "s", "t" } });

            byte[] bytes = codifier.Codificar(msg);
            var back = codifier.Decodificar(bytes);

            Assert.True(codifier.Valida(new System.IO.MemoryStream(bytes)));
            Assert.Equal(msg.IdMensaje, back.IdMensaje);
            Assert.Equal(XFIPAMSGTipoProtocolo.request, back.protocolo);
            Assert.Equal("Sum", back.Contenido.metodo);
            Assert.Equal(2.5, back.Contenido.parametros["x"]);
            Assert.Equal("t", back.Contenido.parametros["s"]);
        }

        public class Appointment
        {
            public DayOfWeek Day;
            public int? Hour;
        }

        [Fact]
        public void ObjectSentAsMessageComesBackWithEnumAndNullableMembers()
        {
            var msg = XFIPAMSGHelper.fromObject("a.b", "c.d", XFIPAMSGTipoProtocolo.request, new Appointment { Day = DayOfWeek.Friday, Hour = 9 });
            var back = XFIPAMSGHelper.ToObject<Appointment>(XFIPAMSG.FromJson(msg.ToJson()));

            Assert.Equal(DayOfWeek.Friday, back.Day);
            Assert.Equal(9, back.Hour);
        }

        [Fact]
        public void PropertiesOfAnIndexedObjectAreReadWithoutTheIndexer()
        {
            var list = new List<int> { 1, 2 };
            Assert.Equal(2, Telvatia.Windows.Utils.Reflection.ObjectReflection.getPropertiesdeObjeto(list)["Count"]);
            Assert.Equal(2, Telvatia.Windows.Utils.Reflection.ObjectReflection.getPropertiesdeObjetoHeredado(list)["Count"]);
            Assert.Equal(2, Telvatia.Windows.Utils.Reflection.ObjectReflection2.getPropertiesdeObjetoHeredado(list)["Count"]);
            Assert.Equal(2, Telvatia.Portable.Utils.PortableObjectReflection.getPropertiesdeObjeto(list)["Count"]);
            Assert.Equal(2, Telvatia.Portable.Utils.PortableObjectReflection.getPropertiesdeObjetoHeredado(list)["Count"]);
        }

        [Theory]
        [InlineData("rijndael")]
        [InlineData("blow")]
        public void ChannelEncryptsWithItsConfiguredKey(string algorithm)
        {
            var channel = new Telvatia.Windows.BasicServices.Choreography.Communication.XFIPACommunicator { encryptionalgorithm = algorithm, encryptionkey = "0123456789abcdef" };
            var msg = new XFIPAMSG("a.b", "c.d", XFIPAMSGTipoProtocolo.request, "Sum", new Dictionary<string, object> { { "x", 2.5 } });
            byte[] bytes = channel.Codificar(msg);
            Assert.DoesNotContain("Sum", System.Text.Encoding.UTF8.GetString(bytes));
            Assert.Equal(msg.IdMensaje, channel.Decodificar(bytes).IdMensaje);

            channel.encryptionalgorithm = "twofish";
            Assert.Throws<NotSupportedException>(() => channel.Codificar(msg));
        }

        [Theory]
        [InlineData("A.B", "A.B.C", true)]
        [InlineData("A.B.C", "A.B", true)]
        [InlineData("A.*", "A.X", true)]
        [InlineData("*.Choreographer", "M.Choreographer", true)]
        [InlineData("A.B", "A.C", false)]
        [InlineData("X;A.B", "A.B", true)]
        [InlineData("A.B", "Z;A.B.Q", true)]
        [InlineData("A B", "A", false)]
        public void AddressValidatorMatchesPrefixesWildcardsAndLists(string pattern, string id, bool match)
        {
            Assert.Equal(match, ChoreographerAddressValidator.ValidaIdentificadorMulticast(pattern, id));
        }

        class MosaicUser : Telvatia.Portable.Choreography.Message.Credentials.BasicCredentialManager
        {
            public override bool IsAutenticated(string login, string password) { return login == "u" && password == "k"; }
            public override string getUserPermisions(string login) { return "processminer.mosaic"; }
        }

        [Theory]
        [InlineData("processminer.mosaic.run", "k", true)]
        [InlineData("processminer.mosaic", "bad", false)]
        [InlineData("processminer.sphera", "k", false)]
        [InlineData("processminer", "k", false)]
        [InlineData("processminer.*", "k", false)]
        public void CredentialGrantsOnlyResourcesInsideThePermission(string resource, string password, bool granted)
        {
            Assert.Equal(granted, new MosaicUser().EvaluateCredential(resource, "u", password));
        }

        [Fact]
        public void StaticLoginWithNoPasswordSettingIsRefused()
        {
            Assert.False(new Telvatia.Portable.Choreography.Message.Credentials.StaticCredentialManager().EvaluateCredential("processminer.mosaic", "mosaic", "<MOSAIC_PASSWORD>"));
        }

        [Fact]
        public void XsdConvertersRoundTripEachType()
        {
            var values = new object[] { "s", 5, 2.5, 1.5f, true, new DateTime(2020, 1, 2, 3, 4, 5), new byte[] { 1, 2 }, 7L, new List<int> { 1, 2 } };
            foreach (var v in values)
            {
                string xsd;
                string text = ConvertidorTipoXSD.ToXSDType(v, out xsd);
                Assert.Equal(v, ConvertidorTipoXSD.FromXSDType(text, xsd));
            }
            Assert.Equal(typeof(int), ConvertidorTipoXSD.FromXSDType(ConvertidorTipoXSD.ToXSDType(typeof(int))));

            var custom = new Appointment { Day = DayOfWeek.Monday, Hour = 8 };
            Assert.Equal(8, ((Appointment)ConvertidorTipoXSD.FromXSDType(ConvertidorTipoXSD.ToXSDType(custom, out _), typeof(Appointment))).Hour);
            Assert.Equal(8, ((Appointment)ConvertidorTipoXSD2.FromXSDType(ConvertidorTipoXSD2.ToXSDType(custom, out _), typeof(Appointment))).Hour);
        }
    }
}
