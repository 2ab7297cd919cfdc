/*
 * Checks SCUtilXml, the connection history file at CONST.XML_FILE_PATH, which records for each
 * client its adapter LUID, target id, connection state and times. Load creates the file in the
 * fresh current folder when it is missing, and deletes it when it cannot be parsed. Each Update is
 * saved to disk, which the test shows by reloading with a new instance.
 */
using System.IO;
using spacedeskConsole;
using SConsole.Enum;
using Xunit;

namespace SConsole.Tests
{
    public class SCUtilXmlTests : TestBase
    {
        [Fact]
        public void HistoryKeepsLastAdapterTargetAndConnectionTimes()
        {
            Client("client1", "Tablet", ClientOSType.Android, true);
            Set("client1", CONST.REGISTRY_VALUE_CONNECTED_TIME, "10:15:00");
            Set("client1", CONST.REGISTRY_VALUE_DISCONNECTED_TIME, "11:45:30");
            // The disconnect type and info stored for the client end up as the DisconnectType text
            // in the file.
            Set("client1", CONST.REGISTRY_VALUE_NAME_DISCONNECT_TYPE, (int)spacedeskDisconnectType.ConnectionLoss);
            Set("client1", CONST.REGISTRY_VALUE_NAME_DISCONNECT_INFO, 0);

            SCUtilXml xml = new SCUtilXml();
            xml.Load();
            Assert.True(File.Exists(CONST.XML_FILE_PATH));
            // The test calls FindByClientID for an id before each Update of that id.
            xml.FindByClientID("client10");
            xml.Update("client10", "{99,0}", "7", false, false);
            // client1 is not found even though client10, which starts with "client1", was just
            // added, so ids must match in full.
            Assert.False(xml.FindByClientID("client1"));
            // The two flags mean connected and disconnected: true, false records a connection time
            // and leaves the disconnected time at "0"; false, true below records a disconnection.
            xml.Update("client1", "{1234,0}", "4353", true, false);

            xml = new SCUtilXml();
            xml.Load();
            string strLuid, strTarget;
            Assert.True(xml.FindByClientID("client1", out strLuid, out strTarget));
            Assert.Equal("{1234,0}", strLuid);
            Assert.Equal("4353", strTarget);
            Assert.True(xml.FindStatusByClientID("client1"));
            // The reverse lookup finds the client from its LUID and target id.
            Assert.Equal("client1", xml.FindClientIDByLUIDandTargetID("{1234,0}", "4353", 0));
            Assert.NotEqual("0", xml.FindConnectedTimeByClientID("client1"));
            Assert.Equal("0", xml.FindDisconnectedTimeByClientID("client1"));

            Assert.True(xml.FindByClientID("client1"));
            xml.Update("client1", "{1234,0}", "4353", false, true);

            xml = new SCUtilXml();
            xml.Load();
            Assert.False(xml.FindStatusByClientID("client1"));
            Assert.NotEqual("0", xml.FindDisconnectedTimeByClientID("client1"));
            // Updating an existing client changes its entry in place, so exactly one ClientID
            // element holds client1.
            Assert.Single(System.Xml.Linq.XDocument.Load(CONST.XML_FILE_PATH).Root.Elements("ClientID"), e => ((System.Xml.Linq.XText)e.FirstNode).Value == "client1");
            Assert.Contains("<DisconnectType>Error: Connection Loss</DisconnectType>", File.ReadAllText(CONST.XML_FILE_PATH));
        }

        [Fact]
        public void UnreadableHistoryIsDeleted()
        {
            File.WriteAllText(CONST.XML_FILE_PATH, "<DisplayClientList>");

            new SCUtilXml().Load();

            Assert.False(File.Exists(CONST.XML_FILE_PATH));
        }
    }
}
