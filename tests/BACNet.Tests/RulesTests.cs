/*
 * Tests the BACnet stack in small pieces: the support tables that describe each object type's
 * properties, the encoders and parsers for application values (signed integers, dates, bit
 * strings, strings, schedules), tag byte encoding and equality, PDU flag bytes, and how the
 * server, client and network layers treat chosen messages. Values are usually built, encoded with
 * ToApplicationTags and put back through a parser inside a ComplexTag made by Wrap, so most checks
 * are round trips. Net and Link stand in for the layers below the one under test: Net passes each
 * request to OnSend and raises nothing, and Link raises an indication carrying whatever NPDU bytes
 * a test gives it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Application;
using BACNet.Models;
using BACNet.Network;
using BACNet.Support;
using BACNet.VirtualLink;
using Xunit;

namespace BACNet.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Puts a value's application tags inside a constructed tag numbered 3, the shape every
        /// parser in these tests is handed.
        /// </summary>
        static ComplexTag Wrap(PropertyValue value) => new ComplexTag { TagNumber = 3, SubTags = value.ToApplicationTags() };
        static ComplexTag Wrap(params Tag[] tags) => new ComplexTag { TagNumber = 3, SubTags = tags };
        static AppTag App(AppTag.TypeEnum type, params byte[] content) => new AppTag { TagType = type, Content = content };

        class Net : INetwork
        {
            /// <summary>
            /// Does nothing by default, so every send succeeds silently; a test may replace it to
            /// see the requests.
            /// </summary>
            public Action<NDataUnitRequest> OnSend = r => { };
            /// <summary>
            /// Handlers are dropped on subscribe, so this network never raises an indication.
            /// </summary>
            public event EventHandler<NDataUnitIndication> Indication { add { } remove { } }
            public void Send(NDataUnitRequest request) => OnSend(request);
            public Task SendAsync(NDataUnitRequest request, CancellationToken ct) { OnSend(request); return Task.CompletedTask; }
            public VMacAddress GetRouter(ushort networkNumber) => null;
        }

        class Link : IDataLayer
        {
            public event EventHandler<DataLinkDataUnitIndication> Indication;
            /// <summary>
            /// Each raised NPDU appears to come from the loopback address with port 0xBAC0, the
            /// last two bytes of the virtual MAC.
            /// </summary>
            public void Raise(params byte[] npdu) => Indication?.Invoke(this, new VllDuIndication { Data = npdu.ToList(), VSource = new VMacAddress(new byte[] { 127, 0, 0, 1, 0xBA, 0xC0 }) });
            public void Send(DataLinkDataUnitRequest message) { }
            public Task SendAsync(DataLinkDataUnitRequest request) => Task.CompletedTask;
            public IDataUnitFactory GetFactory() => new VirtualLinkLayerFactory();
        }

        [Fact]
        public void SupportInformationDescribesProperties()
        {
            var support = SupportInformation.Instance;
            // An analog input's present value is a Real, but a device has no present value at all,
            // so its info is null and IsSupported is false for it.
            Assert.Equal(new PropertyInfo(PropertyTypeEnum.Real), support.GetPropertyInfo(ObjectTypeEnum.AnalogInput, PropertyIdEnum.PresentValue));
            Assert.True(support.GetPropertyInfo(ObjectTypeEnum.Device, PropertyIdEnum.PropertyList).IsArray);
            Assert.Null(support.GetPropertyInfo(ObjectTypeEnum.Device, PropertyIdEnum.PresentValue));

            Assert.True(support.IsSupported(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolServicesSupported));
            Assert.False(support.IsSupported(ObjectTypeEnum.Device, PropertyIdEnum.PresentValue));

            var services = new BitStringValue<ServicesEnum>(new[] { ServicesEnum.ReadProperty, ServicesEnum.IAm });
            // Assert.Equal only passes if the parsed bit string equals the encoded one, so the
            // named services and object types survive the round trip.
            Assert.Equal(services, support.GetPropertyParser(PropertyTypeEnum.ServicesTypes).Parse(Wrap(services)));
            var types = new BitStringValue<ObjectTypeEnum>(new[] { ObjectTypeEnum.Device, ObjectTypeEnum.LightingOutput });
            Assert.Equal(types, support.GetPropertyParser(PropertyTypeEnum.ObjectTypesSupported).Parse(Wrap(types)));

            Assert.Equal(PropertyTypeEnum.BacnetStatusFlags, support.GetPropertyInfo(ObjectTypeEnum.EventEnrollment, PropertyIdEnum.StatusFlags).ValueType);
            Assert.Equal(false, support.GetDefaultValue(PropertyTypeEnum.Boolean));
            Assert.Equal(BacNetReliabilityEnum.NoFaultDetected, support.GetDefaultValue(PropertyTypeEnum.BacnetReliability));
            // A priority array has no default value, only the text "Not supported".
            Assert.Equal("Not supported", support.GetDefaultValue(PropertyTypeEnum.BacnetPriorityArray));

            // A binary present value maps to an OPC Bool; an object identifier has no OPC type, so
            // the call returns false.
            Assert.True(support.GetOpcDataType(PropertyTypeEnum.BacNetBinaryPv, out MOpcDtEnum opc));
            Assert.Equal(MOpcDtEnum.Bool, opc);
            Assert.False(support.GetOpcDataType(PropertyTypeEnum.ObjectIdentifier, out opc));
        }

        /// <summary>
        /// Content is the shortest two's-complement form: 128 needs 0x00 0x80 because a lone 0x80
        /// would read back as -128; -200 is 0xFF38; -1 fits in the single byte 0xFF.
        /// </summary>
        [Theory]
        [InlineData(128, new byte[] { 0x00, 0x80 })]
        [InlineData(255, new byte[] { 0x00, 0xFF })]
        [InlineData(-200, new byte[] { 0xFF, 0x38 })]
        [InlineData(-1, new byte[] { 0xFF })]
        public void SignedIntegersKeepTheirSign(int value, byte[] content)
        {
            var tags = new IntValue(value).ToApplicationTags();
            Assert.Equal(content, tags[0].Content);
            Assert.Equal(value, new IntPropValueParser().Parse(new ComplexTag { TagNumber = 3, SubTags = tags }).GetValue());
        }

        [Fact]
        public void DatesCarryTheBacnetWeekday()
        {
            // 13 December 2026 is a Sunday, and BACnet counts Monday as 1 through Sunday as 7, so
            // byte 3 (the weekday after year, month and day) is 7 and the next day gives 1.
            var sunday = new DateValue(new DateTime(2026, 12, 13));
            Assert.Equal(7, sunday.ToApplicationTags()[0].Content[3]);
            Assert.Equal(sunday, new DateValueParser().Parse(Wrap(sunday)));
            Assert.Equal(1, new DateValue(new DateTime(2026, 12, 14)).Value.WeekDay);
            Assert.Equal("13.12.2026 Sunday", sunday.Value.ToString());
        }
    
        [Fact]
        public void BitStringsReadTheMostSignificantBitFirst()
        {
            // The first content byte counts unused trailing bits: 3 of 8 unused leaves 5 bits, and
            // 0xA0 is 1010 0000 read from the top, giving true, false, true, false, false.
            var bits = (BitStringValue) new BitStringValueParser().Parse(Wrap(App(AppTag.TypeEnum.BitString, 3, 0xA0)));
            Assert.Equal(new[] { true, false, true, false, false }, Enumerable.Range(0, 5).Select(i => bits[i]));
            Assert.Equal(new byte[] { 3, 0xA0 }, bits.ToApplicationTags()[0].Content);
        }

        [Fact]
        public void TagsEncodeHighNumbersAndHashByContent()
        {
            var tag = new ContextTag { TagNumber = 20, Content = new byte[] { 7 } };
            // Tag numbers above 14 do not fit the high nibble, so it holds 0xF and the number
            // follows; 0xF9 is that nibble, the context class bit 0x08 and length 1, then 20, then
            // the content byte 7.
            Assert.Equal(new byte[] { 0xF9, 20, 7 }, tag.GetBytes());
            var read = TagParser.ReadTag(new MemoryStream(tag.GetBytes().ToArray()));
            Assert.Equal(tag, read);
            // HashSet.Contains finds a tag, a constructed tag and an octet string that are equal
            // by content but separate objects, so their hashes follow their content.
            Assert.Contains(read, new HashSet<Tag> { tag });
            Assert.Contains(Wrap(read), new HashSet<ComplexTag> { Wrap(tag) });
            Assert.Contains(new OctetStringValue(new byte[] { 1, 2 }), new HashSet<OctetStringValue> { new OctetStringValue(new byte[] { 1, 2 }) });
        }

        [Fact]
        public void PdusEncodeTheirFlagsAndPriority()
        {
            // 0x43 is SegmentAck type 4 in the high nibble with the negative-ack bit 0x02 and the
            // server bit 0x01, followed by invoke id, sequence number and window size.
            Assert.Equal(new byte[] { 0x43, 9, 2, 1 }, new SegmentAck { NegativeAck = true, Server = true, InvokeId = 9, SequenceNumber = 2, ActualWindowSize = 1 }.GetBytes());
            var write = new WritePropertyRequest(new ObjectIdentifier(ObjectTypeEnum.AnalogOutput, 1), PropertyIdEnum.PresentValue, new UIntValue(1)) { Priority = 8 }.GetBytes();
            // The priority is encoded last as context tag 4 with one byte: 0x49 then 8.
            Assert.Equal(new byte[] { 0x49, 8 }, write.GetRange(write.Count - 2, 2));
        }

        [Fact]
        public void SchedulesAndStringsKeepTheirFieldsAndCharacters()
        {
            // After the leading character-set byte 4, characters take two bytes each, so 0x00 0x41
            // 0x00 0x42 read as "AB".
            Assert.Equal("AB", new CharacterStringValueParser().Parse(Wrap(App(AppTag.TypeEnum.CharacterString, 4, 0, 0x41, 0, 0x42))).GetValue());

            // Time content is hour, minute, second and hundredths, so this is 08:00:00.00.
            var eight = App(AppTag.TypeEnum.Time, 8, 0, 0, 0);
            var days = Enumerable.Range(0, 7).Select(d => (Tag) Wrap()).ToArray();
            days[0] = Wrap(eight, App(AppTag.TypeEnum.UnsignedInteger, 5), eight, App(AppTag.TypeEnum.Null));
            days[1] = Wrap(eight, App(AppTag.TypeEnum.CharacterString, 4, 0, 0x41));
            var weekly = new WeeklyScheduleValueParser().Parse(Wrap(days)).GetValue();

            var calendar = new ObjectIdentifier(ObjectTypeEnum.Calendar, 1).ToApplicationTags()[0].ToContextTag(0);
            var priority = App(AppTag.TypeEnum.UnsignedInteger, 16);
            var exception = new ExceptionScheduleValueParser().Parse(Wrap(
                calendar, Wrap(eight, App(AppTag.TypeEnum.UnsignedInteger, 1)), priority,
                calendar, Wrap(), priority,
                calendar, Wrap(eight, App(AppTag.TypeEnum.UnsignedInteger, 2)), priority)).GetValue();
            // Every day ends with a semicolon even when empty, and day 0's entry whose value is
            // Null leaves no text.
            Assert.Equal("08000000,2,1,5;08000000,7,1,A;;;;;;", weekly);
            // The middle entry has an empty list of times and values, so only the first and third
            // entries appear.
            Assert.Equal("3,1,16,08000000,2,1,1;3,1,16,08000000,2,1,2;", exception);
        }

        [Fact]
        public void ServerTransactionsDropSegmentedRequestsWithoutALogger()
        {
            // This layer is given no logger; the test expects a segmented request then to be
            // dropped without an indication and without keeping a transaction.
            var server = (ServerUser) new Layer(new Net()).ServerUser;
            var indicated = 0;
            server.ConfirmedServiceIndication += (s, e) => indicated++;
            var source = new NDataUnitIndication { SourceAddress = new NlAddress { MacAddress = new byte[] { 1 } } };
            server.ConfirmedRequestPduAccepted(source, new ConfirmedRequestPdu { InvokeId = 1, SegmentedMessage = true });
            Assert.Equal(0, indicated);
            Assert.Empty(server.Transactions);
        }

        [Fact]
        public void ClientTransactionsIgnoreASecondCallback()
        {
            var user = new ClientUser(new Net());
            var request = new ConfServRequest { ServiceChoice = ConfirmedServiceChoiceEnum.ReadProperty, Da = new NlAddress { MacAddress = new byte[] { 1 } },
                Request = new ReadPropertyRequest { ObjectIdentifier = new ObjectIdentifier(ObjectTypeEnum.AnalogInput, 1), PropertyIdentifier = PropertyIdEnum.PresentValue } };
            var task = user.RequestAsync(request, CancellationToken.None);
            var transaction = user.Transactions.Values.Single();
            // A reject makes the task fail, which Wait reports as an AggregateException.
            transaction.Respond(new RejectPdu { RejectReason = RejectReasonEnum.UnrecognizedService }, new NDataUnitIndication());
            Assert.Throws<AggregateException>(() => task.Wait(1000));
            // Calling back a transaction that has already finished must return quietly; the test
            // fails if this line throws.
            transaction.Callback(new RequestAsyncResult(transaction));
        }

        [Fact]
        public void NetworkLayerPassesUpLocalAndGlobalApplicationData()
        {
            var link = new Link();
            var network = new NetworkLayer(link) { Logger = new Stack.NullLogger() };
            var passed = new List<NDataUnitIndication>();
            network.Indication += (s, e) => passed.Add(e);
            // Byte 0x01 is the NPDU version; control 0x80 marks a network-layer message, so no
            // data is passed up for it.
            link.Raise(0x01, 0x80, 0x00);
            // Control 0x20 means a destination follows: network 0x0005, address length 0, hop
            // count 0xFF; the message for network 5 is not passed up.
            link.Raise(0x01, 0x20, 0x00, 0x05, 0x00, 0xFF, 0x10, 0x01);
            // Network 0xFFFF is the global broadcast, so its APDU bytes 0x10 0x08 are the single
            // indication passed up.
            link.Raise(0x01, 0x20, 0xFF, 0xFF, 0x00, 0xFF, 0x10, 0x08);
            Assert.Equal(new byte[] { 0x10, 0x08 }, passed.Single().Data);
        }
    }
}
