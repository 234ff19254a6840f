/*
 * Keeps a table of devices heard from through IAm indications and sends WhoIs broadcasts and
 * confirmed property reads over an ILayer. The constructor subscribes to the layer's unconfirmed
 * indications. Each IAm is converted to an IAmRequest by GetUServiceRequest, stored in Devices and
 * then announced through IAmRequestAccepted. ReadProperty and ReadPropertyMultiple take a device's
 * address from Devices, so the device must already be in the table. They await the layer's
 * RequestAsync and pass the acknowledgement through GetServiceAck, which returns an already-parsed
 * object as is or parses raw content with the parser registered for the requested type.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Application;
using BACNet.Network;
using BACNet.Parsing;
using BACNet.Models;

namespace BACNet
{
    /// <summary>
    /// Keeps the table of devices learned from IAm announcements and sends reads to them through
    /// the supplied layer.
    /// </summary>
    public class Server
    {
        /// <summary>
        /// Keyed by device instance plus network number. ReadProperty and ReadPropertyMultiple
        /// index into it to find the MAC and network of the target device.
        /// </summary>
        public Dictionary<GlobalDeviceId, DeviceDescription> Devices { get; } =
            new Dictionary<GlobalDeviceId, DeviceDescription>();

        /// <summary>
        /// Maps each acknowledgement type to the parser used when the layer hands over raw,
        /// unparsed content.
        /// </summary>
        private Dictionary<Type, ServiceAckParserBase> _serviceAckParsers = new Dictionary
            <Type, ServiceAckParserBase>
        {
            {typeof(ReadPropertyAck), new ReadPropertyAckParser()},
            {typeof(ReadPropertyMultipleAck), new ReadPropertyMultipleAckParser()}
        };

        /// <summary>
        /// Used by GetUServiceRequest when a request arrives as raw bytes. Requesting any type
        /// other than these two throws KeyNotFoundException when the request is unspecified.
        /// </summary>
        private Dictionary<Type, UnconfirmedRequestParserBase> _unconfirmedRequestParsers = new Dictionary
            <Type, UnconfirmedRequestParserBase>
        {
            {typeof(WhoIsRequest), new WhoIsServiceParser()},
            {typeof(IAmRequest), new IAmServiceParser()}
        };

        public Server(ILayer layer)
        {
            AppLayer = layer;
            // Subscribing here means every IAm received after construction updates Devices.
            AppLayer.ServerUser.UnconfirmedServiceIndication += UnconfirmedServiceIndication;
        }

        private void UnconfirmedServiceIndication(object sender, UnconfServIndication e)
        {
            switch (e.ServiceChoice)
            {
                case UnconfirmedServiceChoiceEnum.IAm:
                    // The request is parsed here only if the layer delivered it as raw content.
                    // The source address e.Sa supplies the network number and the MAC.
                    OnIAmRequestAccepted(GetUServiceRequest<IAmRequest>(e.Request), e.Sa);
                    break;
                case UnconfirmedServiceChoiceEnum.WhoIs:
                    // WhoIs indications from other clients are received but ignored.
                    break;
                default:
                    break;
            }
        }

        private void OnIAmRequestAccepted(IAmRequest request, NlAddress sourceAddress)
        {
            // A null source address gives network 0 and an empty MAC. Network 0 later makes the
            // read methods send with no network number at all.
            var deviceDescription = new DeviceDescription
            {
                Id = new GlobalDeviceId
                {
                    DeviceNumber = request.IamDeviceIdentifier.InstanceNumber,
                    NetworkAddress = sourceAddress?.Net ?? 0
                },
                MacAddress = sourceAddress?.MacAddress ?? new byte[0],
                MaxApduLengthAccepted = request.MaxApduLengthAccepted,
                SegmentationSupported = request.SegmentationSupported,
                VendorId = request.VendorId
            };

            // A repeated IAm from the same device replaces the earlier entry rather than adding a
            // duplicate.
            Devices[deviceDescription.Id] = deviceDescription;
            // Raised after the table update, so handlers can already read Devices[id].
            IAmRequestAccepted?.Invoke(this, deviceDescription.Id);
        }

        private ILayer AppLayer { get; }

        /// <summary>
        /// Null limits leave the range open; the request is broadcast to every network.
        /// </summary>
        public void WhoIs(uint? lowLimit, uint? highLimit)
        {
            // Sent to the global broadcast address at normal priority. Replies arrive later as IAm
            // indications, not as a return value.
            var request = new UnconfServRequest
            {
                Request = new WhoIsRequest
                {
                    LowLimit = lowLimit,
                    HighLimit = highLimit
                },
                ServiceChoice = UnconfirmedServiceChoiceEnum.WhoIs,
                Da = NlAddress.GlobalBroadCast(),
                Np = PriorityEnum.NormalMessage
            };

            AppLayer.ClientUser.Send(request);
        }

        public async Task<PropertyValue> ReadProperty(GlobalDeviceId devId, ObjectIdentifier objectId,
            PropertyIdEnum propertyId, uint? idx, CancellationToken ct)
        {
            // Throws KeyNotFoundException if the device has not announced itself with IAm first.
            var device = Devices[devId];
            var srequest = new ReadPropertyRequest
            {
                ObjectIdentifier = objectId,
                PropertyIdentifier = propertyId,
                PropertyArrayIndex = idx
            };

            // A stored network of 0 becomes a null Net, so only the MAC is addressed. For example,
            // NetworkAddress 5 gives Net 5, while 0 gives no network number.
            var request = new ConfServRequest
            {
                Request = srequest,
                ServiceChoice = ConfirmedServiceChoiceEnum.ReadProperty,
                Da = new NlAddress
                {
                    Net = device.Id.NetworkAddress != 0 ? device.Id.NetworkAddress : (ushort?) null,
                    MacAddress = device.MacAddress
                }
            };
            // Awaits the confirmed reply. The token ct is passed to the layer to cancel the wait.
            var confirm = await AppLayer.ClientUser.RequestAsync(request, ct);
            // Converts a raw acknowledgement with ReadPropertyAckParser; an already-parsed one is
            // returned as is.
            var readPropAck = GetServiceAck<ReadPropertyAck>(confirm.ServiceAck);
            return readPropAck.PropertyValue;
        }

        public event EventHandler<GlobalDeviceId> IAmRequestAccepted;

        public async Task<List<ReadAccessResult>> ReadPropertyMultiple(GlobalDeviceId devId,
            IEnumerable<ReadAccessSpecification> readAccessSpecifications, CancellationToken ct)
        {
            // Throws KeyNotFoundException for a device not yet in Devices, as ReadProperty does.
            var device = Devices[devId];
            var srequest = new ReadPropertyMultipleRequest(readAccessSpecifications);

            // Addressed the same way as in ReadProperty, with network 0 mapped to no network
            // number.
            var request = new ConfServRequest
            {
                Request = srequest,
                ServiceChoice = ConfirmedServiceChoiceEnum.ReadPropertyMultiple,
                Da = new NlAddress
                {
                    Net = device.Id.NetworkAddress != 0 ? device.Id.NetworkAddress : (ushort?) null,
                    MacAddress = device.MacAddress
                }
            };
            var confirm = await AppLayer.ClientUser.RequestAsync(request, ct);
            // A raw acknowledgement is parsed with ReadPropertyMultipleAckParser.
            var readPropAck = GetServiceAck<ReadPropertyMultipleAck>(confirm.ServiceAck);
            return readPropAck.ReadAccessResults;
        }

        public T GetServiceAck<T>(ConfirmedServiceAck serviceAck) where T : ConfirmedServiceAck
        {
            // Already-parsed acknowledgements are returned as is; only unspecified ones are parsed
            // from their raw content.
            if (serviceAck.Specified)
                return (T) serviceAck;

            // Throws KeyNotFoundException for an acknowledgement type with no registered parser.
            var parser = _serviceAckParsers[typeof(T)];

            // An unspecified acknowledgement is assumed to be UnSpecifiedConfirmedServiceAck; any
            // other type makes this cast throw InvalidCastException.
            var un = (UnSpecifiedConfirmedServiceAck) serviceAck;

            // The stream reads directly over the acknowledgement's content bytes, and the parser
            // starts at offset 0.
            var memStream = new MemoryStream(un.Content);

            return (T) parser.Parse(memStream);
        }

        /// <summary>
        /// Works like GetServiceAck for unconfirmed requests. It returns a specified request after
        /// a cast, or parses the raw Content with the parser registered for T.
        /// </summary>
        public T GetUServiceRequest<T>(UnConfirmedServiceRequest request) where T : UnConfirmedServiceRequest
        {
            if (request.Specified)
                return (T) request;
            var parser = _unconfirmedRequestParsers[typeof(T)];
            var un = (UnSpecifiedUnconfirmedServiceRequest)request;
            var memStream = new MemoryStream(un.Content);
            return (T)parser.Parse(memStream);
        }
    }
}
