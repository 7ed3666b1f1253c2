using System.Collections;
using System.IO;
using CommonLibrary;
using CommonLibrary.BaseTypes;
using CommonLibrary.Protocol.JSON;
using CommonLibrary.Protocol.XML.CAP;
using CommonLibrary.Utilities;
using Xunit;

namespace GalteRex.Tests.CommonLibrary
{
    /// <summary>
    /// The in-house JSON reader/writer, the Stringify/ParseJson form of the serializable objects,
    /// and the settings store that keeps its values as JSON.
    /// </summary>
    public class CoreTypesJsonTests
    {
        [Fact]
        public void JsonKeepsNestedValuesEscapesAndNumbers()
        {
            Hashtable inner = new Hashtable();
            inner["text"] = "a \"quoted\"\\ line\r\n\tü";
            inner["list"] = new ArrayList { 1, 2.5, true, null, "x" };
            Hashtable root = new Hashtable();
            root["inner"] = inner;
            root["negative"] = -1.25e-3;
            root["protocol"] = ProtocolTransferStatistics.ProtocolType.UDP;

            Hashtable decoded = (Hashtable)Json.JsonDecode(Json.JsonEncode(root));

            Hashtable decodedInner = (Hashtable)decoded["inner"];
            Assert.Equal(inner["text"], decodedInner["text"]);
            ArrayList list = (ArrayList)decodedInner["list"];
            // numbers come back as double, whatever they were written from
            Assert.Equal(new object[] { 1.0, 2.5, true, null, "x" }, list.ToArray());
            Assert.Equal(-1.25e-3, decoded["negative"]);
            // an enum is kept as its number (readers cast (int)(double)entry.Value)
            Assert.Equal((double)(int)ProtocolTransferStatistics.ProtocolType.UDP, decoded["protocol"]);
        }

        [Theory]
        [InlineData("{\"a\":1")]
        [InlineData("[1,2")]
        [InlineData("{\"a\":tru}")]
        [InlineData("\"unterminated")]
        public void JsonRefusesInvalidText(string json)
        {
            Assert.Null(Json.JsonDecode(json));
        }

        [Fact]
        public void StringifyWrapsFieldsUnderClassNameAndParseJsonReadsThemBack()
        {
            Circle circle = new Circle();
            circle.ParseJson("{\"Circle\":{\"circle\":\"38.5,-120.25 3500\"}}");
            Assert.Equal(new PointD(38.5, -120.25), circle.Center);
            Assert.Equal(3500, circle.Radius);

            Hashtable stringified = (Hashtable)Json.JsonDecode(circle.Stringify());
            Circle copy = new Circle();
            copy.FromHashtable((Hashtable)stringified["Circle"]);
            Assert.True(copy.Equals(circle));
        }

        [Fact]
        public void SettingsSurviveExportAndImportWithTheirTypes()
        {
            string path = Path.GetTempFileName();
            DataManager settings = DataManager.Instance;
            int port = settings.SettingInformationStreamPort;
            long limit = settings.SettingWebListenerRequestFolderSizeLimit;
            try
            {
                settings.SettingInformationStreamPort = 9123;
                settings.SettingWebListenerRequestFolderSizeLimit = 5000000000L;
                settings.Export(path);

                string changed = null;
                settings.PropertyChanged += (sender, e) => changed = e.PropertyName;
                settings.SettingInformationStreamPort = 1;
                Assert.Equal("SettingInformationStreamPort", changed);
                changed = null;
                settings.SettingInformationStreamPort = 1;
                Assert.Null(changed);   // no change, no event

                settings.Import(path);
                // the file holds JSON numbers (double); the settings read back as int and long
                Assert.Equal(9123, settings.SettingInformationStreamPort);
                Assert.Equal(5000000000L, settings.SettingWebListenerRequestFolderSizeLimit);
            }
            finally
            {
                settings.SettingInformationStreamPort = port;
                settings.SettingWebListenerRequestFolderSizeLimit = limit;
                settings.Save();
                File.Delete(path);
            }
        }
    }
}
