using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Telvatia.Portable.Utils.Security.Cryptography;
using Telvatia.Portable.Utils.Serialization;
using Telvatia.Utils;
using Telvatia.Utils.Metadata;
using Telvatia.Windows.Utils.Security.Cryptography;
using Xunit;

namespace PMCode.Tests.Utils
{
    [Serializable]
    public class Sample : DynamicMetaData
    {
        public string Name { get; set; }
        public int Count { get; set; }
    }

    public class CsvTests
    {
        [Fact]
        public void IteratorReadsRowsByTrimmedHeaderAndSkipsBlankLines()
        {
            using var tmp = new TempFolder();
            var f = tmp.File("a.csv", " ID ;NAME\n1; a \n\n2;b\n3\n");
            var rows = new CSVIterator().IterateTypedFile(f).ToList();

            Assert.Equal(3, rows.Count);
            Assert.Equal(" a ", rows[0]["NAME"]);
            Assert.Equal("2", rows[1]["ID"]);
            Assert.False(rows[2].ContainsKey("NAME"));
        }

        [Fact]
        public void CreatorWritesDatesOnTheTwentyFourHourClockAndNullsAsNullValue()
        {
            var c = new CSVFileCreator("WHEN", "N");
            c.NewLine();
            c.AddElement("WHEN", new DateTime(2020, 3, 4, 13, 5, 6, 7));
            c.AddElement("other", "ignored");
            var lines = c.getText().Split(Environment.NewLine);

            Assert.Equal("WHEN;N", lines[0]);
            Assert.Equal("04/03/2020 13:05:06.007;0", lines[1]);
        }

        [Fact]
        public void MatrixWritesColumnsPerXAndBlankMissingCells()
        {
            var m = new CSVMatrix();
            m.AddObject("x1", "y1", 1);
            m.AddObject("x2", "y2", 2);
            var lines = m.CreateCSV().ToList();

            Assert.Equal(new[] { ";x1;x2", "y1;1;", "y2;;2" }, lines);
        }
    }

    public class PersistentDictionaryTests
    {
        [Theory]
        [InlineData(DictionaryZip<Sample>.SerializationType.Binary)]
        [InlineData(DictionaryZip<Sample>.SerializationType.JSON)]
        public void ZipDictionaryStoresEntriesUnderItsFolderAndReadsThemBack(DictionaryZip<Sample>.SerializationType mode)
        {
            using var tmp = new TempFolder();
            string zip = tmp.File("d.zip");
            var d = new DictionaryZip<Sample>(zip, "F") { Serialization = mode };
            d["a"] = new Sample { Name = "one", Count = 1 };
            d["b"] = new Sample { Name = "two", Count = 2 };

            var again = new DictionaryZip<Sample>(zip, "F") { Serialization = mode };
            Assert.Equal(new[] { "a", "b" }, again.Keys.OrderBy(k => k));
            Assert.Equal("two", again["b"].Name);
            Assert.Equal(1, again.ToMemory()["a"].Count);
            Assert.True(again.ContainsElementName("F/a"));
        }

        [Fact]
        public void FolderDictionaryStoresCompressedEntriesAndRemovesThem()
        {
            using var tmp = new TempFolder();
            var d = new DictionaryFolder<Sample>(tmp.Path, true);
            d["k"] = new Sample { Name = "n", Count = 3 };
            d["j"] = new Sample();

            Assert.Equal(3, new DictionaryFolder<Sample>(tmp.Path, true)["k"].Count);
            d.Remove("j");
            Assert.Equal(new[] { "k" }, d.Keys);
        }

        [Fact]
        public void ZipFilesDictionaryThrowsWhenTheArchiveCannotBeSaved()
        {
            using var tmp = new TempFolder();
            var d = new Telvatia.Utils.Dictionary.DictionaryZipFiles(tmp.File("d.zip"), "F");
            d["a"] = new byte[] { 1 };
            Assert.Equal(new byte[] { 1 }, d["a"]);

            var unwritable = new Telvatia.Utils.Dictionary.DictionaryZipFiles(System.IO.Path.Combine(tmp.Path, "missing", "d.zip"));
            Assert.Throws<System.IO.IOException>(() => unwritable["a"] = new byte[] { 1 });
        }
    }

    public class MetadataTests
    {
        [Fact]
        public void IndexerWritesRealPropertiesAndKeepsOtherKeysAsMetadata()
        {
            var s = new Sample();
            s["Name"] = "real";
            s["Count"] = "4";
            s["Extra"] = 2.5;

            Assert.Equal("real", s.Name);
            Assert.Equal(4, s.Count);
            Assert.Equal(new[] { "Extra" }, s.Properties.Keys);
            Assert.Equal(2.5, s.getMetaData()["Extra"]);

            var copy = new Sample();
            copy.LoadFromDictionary(s.ToDictionary());
            Assert.Equal("real", copy.Name);
            Assert.Equal(2.5, copy["Extra"]);
        }

        [Fact]
        public void TypedAttributeCreatesItsDefaultOnFirstReadAndSharesTheCollection()
        {
            var md = new MetaDataCollection();
            var list = new MetaDataAttribute<List<int>>(md, "L");
            Assert.True(list.IsNull);
            list.Value.Add(3);

            var count = new MetaDataAttribute<int>(md);
            count.Value = 7;

            var other = new MetaDataCollection();
            other.Set("L", "kept");
            other.Merge(md);
            Assert.Equal("kept", other.Get("L"));
            Assert.Equal(7, other.Get(MetaDataAttribute.getIDName(typeof(MetaDataAttribute<int>))));
            Assert.Equal(new[] { 3 }, new MetaDataAttribute<List<int>>(md, "L").Value);
        }
    }

    public class SerializationTests
    {
        [Fact]
        public void JsonBinaryAndDeepCloneGiveEqualButSeparateCopies()
        {
            var s = new Sample { Name = "x", Count = 9 };
            s["Meta"] = "m";

            var json = ObjectSerializer2.FromJson<Sample>(ObjectSerializer2.ToJson(s));
            var bin = ObjectSerializer2.BinaryClone(s);
            var deep = CloneHelper.DeepClone(s);

            foreach (var c in new[] { json, bin, deep })
            {
                Assert.NotSame(s, c);
                Assert.Equal("x", c.Name);
                Assert.Equal("m", c["Meta"]);
            }
        }

        [Fact]
        public void BlowfishAndRijndaelDecryptWhatTheyEncrypt()
        {
            string text = "mensaje de prueba, más de ocho bytes";
            Assert.ThrowsAny<Exception>(() => FBlowFish.CodificaString(text));
            FBlowFish.SetClave(Encoding.UTF8.GetBytes("clave de prueba"));
            string coded = FBlowFish.CodificaString(text);
            Assert.NotEqual(text, coded);
            Assert.Equal(text, FBlowFish.DecodificaString(coded));

            byte[] key = RijndaelCodificador.CrearClave("clave");
            byte[] enc = RijndaelCodificador.Encriptar(Encoding.UTF8.GetBytes(text), key);
            Assert.Equal(text, Encoding.UTF8.GetString(RijndaelCodificador.Desencriptar(enc, key)));
        }
    }
}
