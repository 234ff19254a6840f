/*
 * Tests three rules of the BACnet import tool. The first is the tri-state Check of a BacnetTag
 * tree, which cascades down to enabled children and reports its result back to the parent. The
 * second is the JSON command file, which must keep keys its model does not declare when read and
 * written back. The third is the address helpers, which turn a BacnetAddress into network and MAC
 * text and pick the local interface that reaches a given router address.
 */
using System.IO.BACnet;
using System.Linq;
using System.Net;
using System.Text.Json;
using BacnetImport;
using Xunit;

namespace BacnetImport.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Builds an analog input PresentValue tag under the parent and adds it to the parent's
        /// children. A type string such as "Err type" gives a disabled tag.
        /// </summary>
        static BacnetTag Leaf(BacnetTag parent, string type = "float")
        {
            var tag = new BacnetTag("AI1.PresentValue", "OBJECTS_ANALOG_INPUT.AI1.PresentValue", "AnalogInput", "1", "PresentValue", type, "ReadOnly", "", "", ref parent);
            parent.Child.Add(tag);
            return tag;
        }

        [Fact]
        public void CheckCascadesToEnabledChildrenAndBackToTheParent()
        {
            var root = new BacnetTag("OBJECTS_ANALOG_INPUT");
            var a = Leaf(root);
            var b = Leaf(root);
            var unsupported = Leaf(root, "Err type");
            Assert.False(unsupported.Enable);

            // Checking the root reaches only the enabled children, so the unsupported tag stays
            // false.
            root.Check = true;
            Assert.Equal(new bool?[] { true, true, false }, root.Child.Select(t => t.Check));

            unsupported.Check = true;
            // The parent turns null when its children disagree, and false once all of them are
            // unchecked.
            Assert.Equal(true, root.Check);
            b.Check = false;
            Assert.Null(root.Check);
            a.Check = false;
            unsupported.Check = false;
            Assert.Equal(false, root.Check);

            // A clone's children report to the clone, not to the original.
            root.Check = true;
            // The clone's children are linked to the clone, so unchecking one makes only the copy
            // null.
            var copy = (BacnetTag) root.Clone();
            copy.Child[0].Check = false;
            Assert.Null(copy.Check);
            Assert.Equal(true, root.Check);
        }

        [Fact]
        public void ParameterFileKeepsWhatItDoesNotModel()
        {
            // Parameters.CSVFile, Retries and Version must survive deserializing and serializing
            // again, next to DeviceNumber, which is set on the model.
            var input = JsonSerializer.Deserialize<JsonInput>(
                "{\"Command\":{\"Name\":\"FindDevice\",\"Parameters\":{\"CSVFile\":\"x.csv\"}},\"Properties\":{\"DeviceAddress\":\"127.0.0.1:47808\",\"ReadTimeout\":\"1500\",\"Retries\":\"3\"},\"Version\":2}");
            Assert.Equal("FindDevice", input.Command.Name);
            input.Properties.DeviceNumber = "1001";

            var back = JsonDocument.Parse(JsonSerializer.Serialize(input)).RootElement;
            Assert.Equal("x.csv", back.GetProperty("Command").GetProperty("Parameters").GetProperty("CSVFile").GetString());
            Assert.Equal("3", back.GetProperty("Properties").GetProperty("Retries").GetString());
            Assert.Equal("1001", back.GetProperty("Properties").GetProperty("DeviceNumber").GetString());
            Assert.Equal(2, back.GetProperty("Version").GetInt32());
        }

        [Fact]
        public void AddressesGiveNetworkAndMac()
        {
            // A direct address gives network 0 and a MAC made of IP and port, separated by a
            // space.
            var direct = new BacnetAddress(BacnetAddressTypes.IP, "192.0.2.7:47808", 0);
            Assert.Equal("0", CommonParameters.GetNetwork(direct));
            Assert.Equal("192.0.2.7 47808", CommonParameters.GetMAC(direct));

            var routed = new BacnetAddress(BacnetAddressTypes.IP, "192.0.2.1:47808", 0)
            {
                RoutedSource = new BacnetAddress(BacnetAddressTypes.None, 5, new byte[] { 10, 0, 0, 9, 0xBA, 0xC1 })
            };
            Assert.Equal("5", CommonParameters.GetNetwork(routed));
            Assert.Equal("10.0.0.9 47809", CommonParameters.GetMAC(routed));
        }

        [Fact]
        public void FindNetworkPicksTheInterfaceHoldingTheRouter()
        {
            CommonParameters.GetNetworks(out var networks);
            Assert.Contains(networks, n => n.IP.Equals(IPAddress.Loopback));
            Assert.True(CommonParameters.FindNetwork("127.0.0.5", out var local));
            Assert.Equal(IPAddress.Loopback, local);
            Assert.False(CommonParameters.FindNetwork("not an address", out local));
        }
    }
}
