/*
 * Discovers BACnet devices with Who-Is broadcasts and reads their properties and objects through
 * the injected application layer. The two search methods subscribe to unconfirmed indications,
 * send a Who-Is, turn matching I-Am replies into DeviceDescription records until a timeout or
 * until every requested id has answered, and add them to Devices. The read methods look a device
 * up in Devices by id and MAC, address a confirmed request to it, await the confirm and decode raw
 * acks through per-type parser tables. A search must therefore run before reads by id and MAC.
 * Searches also write the static VirtualLinkLayerFactory.CurrentBroadcastAddress before sending,
 * and replies read the static VirtualLayer.LastFrom.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Application;
using BACNet.Models;
using BACNet.Network;
using BACNet.Parsing;
using BACNet.Service.Properties;
using BACNet.Support;
using BACNet.VirtualLink;
using Unity;
using PropertyInfo = BACNet.Support.PropertyInfo;

namespace BACNet
{
    public class BACNetService : IBService
    {
        /// <summary>
        /// Property-type lookup used by GetAllProperties to decide whether a device property is
        /// read from the device or replaced by a default value of its type.
        /// </summary>
        private readonly SupportInformation _support = new SupportInformation();
        /// <summary>
        /// Parsers keyed by the request type they produce; GetUServiceRequest can decode only the
        /// types listed here, Who-Is and I-Am.
        /// </summary>
        private Dictionary<Type, UnconfirmedRequestParserBase> _unconfirmedRequestParsers = new Dictionary<Type, UnconfirmedRequestParserBase>()
                                                                                     {
                                                                                         {typeof (WhoIsRequest), new WhoIsServiceParser()},
                                                                                         {typeof (IAmRequest), new IAmServiceParser()}
                                                                                     };

        /// <summary>
        /// Parsers keyed by the ack type they produce; GetServiceAck can decode only ReadProperty
        /// and ReadPropertyMultiple acks.
        /// </summary>
        private Dictionary<Type, ServiceAckParserBase> _serviceAckParsers = new Dictionary<Type, ServiceAckParserBase>
                                                                            {
                                                                                {typeof (ReadPropertyAck), new ReadPropertyAckParser()},
                                                                                {typeof (ReadPropertyMultipleAck), new ReadPropertyMultipleAckParser()}
                                                                            };

        /// <summary>
        /// Filled by Unity property injection after construction, so it is only usable once the
        /// container has built the service; every search and read goes through it.
        /// </summary>
        [Dependency]
        public Application.ILayer AppLayer { get; set; }

        /// <summary>
        /// Optional in ReadPropertyMultiple's per-object log line, which uses a null-conditional
        /// call, but its catch block calls it directly.
        /// </summary>
        [Dependency]
        public ILogger Logger { get; set; }

        /// <summary>
        /// Broadcasts an unrestricted Who-Is (no instance limits) and returns the first device
        /// that answers within 3 seconds, or null if none answers.
        /// </summary>
        public async Task<DeviceDescription> FindDevice(IPAddress addr, CancellationToken cancellationToken)
        {
            // Who-Is without limits goes to the global broadcast network address; the IP broadcast
            // target is set separately below.
            UnconfServRequest request = new UnconfServRequest
                                        {
                                            Request = new WhoIsRequest(),
                                            ServiceChoice = UnconfirmedServiceChoiceEnum.WhoIs,
                                            Da = NlAddress.GlobalBroadCast(),
                                            Np = PriorityEnum.NormalMessage
                                        };

            // Written by the handler and read after the wait, so it holds whatever the handler
            // last stored before it was removed.
            DeviceDescription result = null;
            TaskCompletionSource<DeviceDescription> tcs = new TaskCompletionSource<DeviceDescription>();
            // Runs for every unconfirmed indication the server side receives while subscribed, not
            // only for replies to this request.
            EventHandler<UnconfServIndication> onIAm = (s, e) =>
                                                         {
                                                             // Other unconfirmed services, including Who-Is
                                                             // traffic, are ignored.
                                                             if (e.ServiceChoice != UnconfirmedServiceChoiceEnum.IAm)
                                                                 return;

                                                             // The payload may arrive undecoded;
                                                             // GetUServiceRequest parses it with the I-Am parser
                                                             // in that case.
                                                             IAmRequest req = GetUServiceRequest<IAmRequest>(e.Request);
                                                             // The instance number of the device object
                                                             // identifier serves as the device number.
                                                             uint deviceNo = req.IamDeviceIdentifier.InstanceNumber;

                                                             // A reply with no source address is recorded with
                                                             // network 0 and an empty MAC, which GetRequestBase
                                                             // later turns into a request with no destination
                                                             // network. The IP is read from the link layer's last
                                                             // sender when the handler runs.
                                                             result = new DeviceDescription
                                                                      {
                                                                          Id =
                                                                              new GlobalDeviceId
                                                                              {
                                                                                  DeviceNumber = deviceNo,
                                                                                  NetworkAddress = e.Sa?.Net ?? 0
                                                                              },
                                                                          MacAddress = e.Sa?.MacAddress ?? new byte[0],
                                                                          IpAddress = VirtualLayer.LastFrom.Address.ToString(),
                                                                          SegmentationSupported = req.SegmentationSupported,
                                                                          MaxApduLengthAccepted = req.MaxApduLengthAccepted,
                                                                          VendorId = req.VendorId
                                                                      };

                                                             // TrySetResult is used because further I-Am replies
                                                             // can arrive after the first; SetResult would throw
                                                             // on an already completed source.
                                                             tcs.TrySetResult(result);
                                                         };

            // Subscribing before sending ensures a fast reply is not lost between the send and the
            // wait.
            AppLayer.ServerUser.UnconfirmedServiceIndication += onIAm;
            try
            {
                // The address bytes are packed into a uint with BitConverter, so their order in
                // the integer follows the machine's byte order.
                VirtualLinkLayerFactory.CurrentBroadcastAddress = BitConverter.ToUInt32(addr.GetAddressBytes(), 0);

                await AppLayer.ClientUser.SendAsync(request, cancellationToken);

                // The wait ends at the first reply or after 3000 ms. If the token fires, the delay
                // task ends cancelled, WhenAny still returns without throwing, and the check below
                // raises the cancellation.
                Task[] tasks = {tcs.Task, Task.Delay(3000, cancellationToken)};
                await Task.WhenAny(tasks);

                cancellationToken.ThrowIfCancellationRequested();
            }
            finally
            {
                // Removing the handler in finally means a failed send or a cancellation does not
                // leave a subscription that would keep writing result.
                AppLayer.ServerUser.UnconfirmedServiceIndication -= onIAm;
            }
            // Only a found device is cached, so later reads by id and MAC can locate it.
            if (result != null)
                Devices.Add(result);

            // Null when no I-Am arrived within the wait.
            return result;
        }

        /// <summary>
        /// Searches each broadcast address in turn, keeping replies whose device number lies within
        /// the optional inclusive limits.
        /// </summary>
        public async Task<List<DeviceDescription>> FindDevices(uint? lowLimit, uint? highLimit, CancellationToken cancellationToken)
        {
            // Unlike FindDevice, the limits are sent in the Who-Is so devices can filter
            // themselves, and they are checked again on each reply.
            UnconfServRequest request = new UnconfServRequest
                                        {
                                            Request = new WhoIsRequest {LowLimit = lowLimit, HighLimit = highLimit},
                                            ServiceChoice = UnconfirmedServiceChoiceEnum.WhoIs,
                                            Da = NlAddress.GlobalBroadCast(),
                                            Np = PriorityEnum.NormalMessage
                                        };

            // GetAllBroadcasts currently yields a single address, so the loop body runs once.
            List<IPAddress> broadcasts = GetAllBroadcasts();

            // Shared by every handler across all broadcast addresses, and also the value each
            // source completes with.
            List<DeviceDescription> result = new List<DeviceDescription>();

            foreach (IPAddress baddr in broadcasts)
            {
                // A fresh completion source per address, because one that has already completed
                // cannot signal again.
                TaskCompletionSource<IEnumerable<DeviceDescription>> tcs = new TaskCompletionSource<IEnumerable<DeviceDescription>>();
                EventHandler<UnconfServIndication> onIAm = (s, e) =>
                                                           {
                                                               if (e.ServiceChoice != UnconfirmedServiceChoiceEnum.IAm)
                                                                   return;

                                                               IAmRequest req = GetUServiceRequest<IAmRequest>(e.Request);
                                                               uint deviceNo = req.IamDeviceIdentifier.InstanceNumber;

                                                               // Example: with limits 10 and 20, an I-Am from
                                                               // device 25 is dropped; with only a low limit of 10,
                                                               // any device 10 or above is kept. Duplicate replies
                                                               // from one device are each added.
                                                               if ((!lowLimit.HasValue || deviceNo >= lowLimit.Value) && (!highLimit.HasValue || deviceNo <= highLimit.Value))
                                                                   result.Add(
                                                                       new DeviceDescription
                                                                       {
                                                                           Id =
                                                                               new GlobalDeviceId
                                                                               {
                                                                                   DeviceNumber = deviceNo,
                                                                                   NetworkAddress = e.Sa?.Net ?? 0
                                                                               },
                                                                           MacAddress = e.Sa?.MacAddress ?? new byte[0],
                                                                           IpAddress = VirtualLayer.LastFrom.Address.ToString(),
                                                                           SegmentationSupported = req.SegmentationSupported,
                                                                           MaxApduLengthAccepted = req.MaxApduLengthAccepted,
                                                                           VendorId = req.VendorId
                                                                       });

                                                               // The wait ends early only when every id in a
                                                               // bounded range has replied; with either limit
                                                               // missing this never holds, so each address waits
                                                               // the full 3000 ms.
                                                               if (AllResultsAccepted(result, lowLimit, highLimit))
                                                                   tcs.TrySetResult(result);
                                                           };

                AppLayer.ServerUser.UnconfirmedServiceIndication += onIAm;
                try
                {
                    // Sets the shared link-layer target for this pass before sending; BitConverter
                    // packs the bytes as in FindDevice.
                    VirtualLinkLayerFactory.CurrentBroadcastAddress = BitConverter.ToUInt32(baddr.GetAddressBytes(), 0);

                    await AppLayer.ClientUser.SendAsync(request, cancellationToken);

                    // Ends at the early-completion signal or the 3000 ms delay, whichever comes
                    // first; a cancelled delay completes the wait without throwing.
                    Task[] tasks = {tcs.Task, Task.Delay(3000, cancellationToken)};
                    await Task.WhenAny(tasks);
                }
                finally
                {
                    // The handler is removed before the cancellation check, so a cancelled or
                    // failed search leaves no subscription behind.
                    AppLayer.ServerUser.UnconfirmedServiceIndication -= onIAm;
                }

                // Runs after the handler is removed, so a cancelled search returns nothing and
                // caches nothing.
                cancellationToken.ThrowIfCancellationRequested();

                // Equal limits mean a search for one device; once that device number is among the
                // results, the remaining broadcast addresses are skipped.
                if (lowLimit.HasValue && highLimit.HasValue && lowLimit.Value == highLimit.Value)
                {
                    bool found = false;
                    foreach (DeviceDescription dd in result)
                    {
                        if (dd.Id.DeviceNumber == lowLimit.Value)
                        {
                            found = true;
                            break;
                        }
                    }
                    if (found)
                    {
                        break;
                    }
                }
            }

            // Every kept reply is cached, including repeats from earlier searches, since the
            // collection does not reject duplicates.
            foreach (DeviceDescription deviceDescription in result)
            {
                Devices.Add(deviceDescription);
            }

            return result;
        }

        /// <summary>
        /// The subnet broadcast address that FindDevices queries; a caller may point it elsewhere.
        /// </summary>
        public static IPAddress BroadcastAddress { get; set; } = IPAddress.Parse("192.168.2.255");

        /// <summary>
        /// Returns only the configured BroadcastAddress.
        /// </summary>
        public static List<IPAddress> GetAllBroadcasts()
        {
            return new List<IPAddress> {BroadcastAddress};
        }

        /// <summary>
        /// Sets every host bit: each byte is the address byte OR the inverted mask byte, since ^
        /// binds tighter than |. Example: address byte 17 with mask byte 240 gives 17 | 15 = 31; a
        /// mask byte of 255 keeps the address byte, one of 0 gives 255.
        /// </summary>
        public static IPAddress GetBroadcastAddress(IPAddress address, IPAddress subnetMask)
        {
            byte[] ipAddressBytes = address.GetAddressBytes();
            byte[] subnetMaskBytes = subnetMask.GetAddressBytes();

            // Mixing an IPv4 address with an IPv6 mask (4 against 16 bytes) is rejected here.
            if (ipAddressBytes.Length != subnetMaskBytes.Length) throw new ArgumentException("Lengths of IP address and subnet mask do not match.");

            byte[] broadcastAddress = new byte[ipAddressBytes.Length];
            for (int i = 0; i < broadcastAddress.Length; i++)
            {
                broadcastAddress[i] = (byte) (ipAddressBytes[i] | subnetMaskBytes[i] ^ 255);
            }
            return new IPAddress(broadcastAddress);
        }

        /// <summary>
        /// True only when a bounded range is given and every device number in it appears at least
        /// once in the results.
        /// </summary>
        private bool AllResultsAccepted(List<DeviceDescription> devices, uint? lowLimit, uint? highLimit)
        {
            bool noRange = !lowLimit.HasValue || !highLimit.HasValue;
            if (noRange)
                return false;

            // Inclusive size of the range. Example: limits 5 and 7 give count 3, so the expected
            // ids are 5, 6 and 7.
            int count = (int) (highLimit - lowLimit) + 1;
            int[] expectedIds = Enumerable.Range((int) lowLimit.Value, count).ToArray();

            // Devices outside the range do not affect the answer, and duplicates count once.
            return expectedIds.All(id => devices.Any(dev => dev.Id.DeviceNumber == id));
        }

        /// <summary>
        /// Returns the request unchanged if it was already decoded. Otherwise it parses the raw
        /// content with the parser registered for T, and a T without an entry in
        /// _unconfirmedRequestParsers throws KeyNotFoundException.
        /// </summary>
        public T GetUServiceRequest<T>(UnConfirmedServiceRequest request) where T : UnConfirmedServiceRequest
        {
            // An already decoded request is returned by a direct cast, so asking for the wrong T
            // throws InvalidCastException.
            if (request.Specified)
                return (T) request;

            UnconfirmedRequestParserBase parser = _unconfirmedRequestParsers[typeof (T)];
            MemoryStream stream = new MemoryStream(((UnSpecifiedUnconfirmedServiceRequest) request).Content);
            return (T) parser.Parse(stream);
        }

        /// <summary>
        /// Returns the ack unchanged if it was already decoded, otherwise parses its raw content
        /// with the parser registered for T; a T without an entry throws KeyNotFoundException.
        /// </summary>
        public T GetServiceAck<T>(ConfirmedServiceAck serviceAck) where T : ConfirmedServiceAck
        {
            if (serviceAck.Specified)
                return (T) serviceAck;

            ServiceAckParserBase parser = _serviceAckParsers[typeof (T)];
            MemoryStream stream = new MemoryStream(((UnSpecifiedConfirmedServiceAck) serviceAck).Content);
            return (T) parser.Parse(stream);
        }

        /// <summary>
        /// Resolves the device from Devices by id and MAC; an unknown pair throws
        /// ApplicationException from GetDevice.
        /// </summary>
        public async Task<Property[]> GetAllProperties(GlobalDeviceId deviceId, byte[] mac, CancellationToken ct)
        {
            return await GetAllProperties(GetDevice(deviceId, mac), ct);
        }

        /// <summary>
        /// Builds the device object's property list either element by element from PropertyList or
        /// from one ReadPropertyMultiple for All, depending on the protocol revision.
        /// </summary>
        public async Task<Property[]> GetAllProperties(DeviceDescription device, CancellationToken ct)
        {
            ObjectIdentifier objectId = new ObjectIdentifier(ObjectTypeEnum.Device, device.Id.DeviceNumber);
            GlobalDeviceId deviceId = device.Id;
            byte[] mac = device.MacAddress;

            // The revision is read once and kept on the cached DeviceDescription, so later calls
            // skip this request.
            if (device.ProtocolRevision == null)
            {
                BACNet.Models.PropertyValue pv = await ReadPropertyAsync(device.Id, mac, objectId, PropertyIdEnum.ProtocolRevision, null, ct);
                device.ProtocolRevision = (UIntValue) pv;
            }

            List<Property> result = new List<Property>();

            // Devices at revision 14 or later are walked through PropertyList; earlier ones take
            // the ReadPropertyMultiple path below.
            if (device.ProtocolRevision.Value >= 14)
            {
                // Array index 0 of a BACnet array property returns the element count rather than
                // an element.
                BACNet.Models.PropertyValue pv = await ReadPropertyAsync(deviceId, mac, objectId, PropertyIdEnum.PropertyList, 0, ct);
                UIntValue propCount = pv as UIntValue;

                // The loop reads indices 1 to the count inclusive. If the count is not a
                // UIntValue, the comparison is false and no entries are read.
                for (uint? i = 1; i <= propCount?.Value; i++)
                {
                    // Cancellation is checked before each element, so a cancelled token stops the
                    // walk between requests.
                    ct.ThrowIfCancellationRequested();
                    // Each element yields one property identifier. Example: a count of 5 means 5
                    // reads for identifiers plus up to 5 reads for their values.
                    BACNet.Models.PropertyValue pv2 = await ReadPropertyAsync(deviceId, mac, objectId, PropertyIdEnum.PropertyList, i, ct);
                    EnumValue<PropertyIdEnum> propIdVal = pv2 as EnumValue<PropertyIdEnum>;
                    PropertyIdEnum propId = propIdVal.Value;

                    // Type information is looked up before the supported check, because the
                    // unsupported branch needs it to build a default.
                    BACNet.Support.PropertyInfo propType = _support.GetPropertyInfo(ObjectTypeEnum.Device, propId);

                    object propValue;
                    // Supported properties are read from the device; others get a default value of
                    // their declared type and cost no request.
                    if (_support.IsSupported(ObjectTypeEnum.Device, propId))
                    {
                        BACNet.Models.PropertyValue propertyValue = await ReadPropertyAsync(deviceId, mac, objectId, propId, null, ct);
                        propValue = propertyValue.GetValue();
                    }
                    else
                    {
                        // Unsupported properties with no type information are left out, as below.
                        if (propType == null)
                            continue;
                        // The default stands in for the device's value, so such entries do not
                        // reflect what the device holds.
                        propValue = _support.GetDefaultValue(propType.ValueType);
                    }
                    // The recorded type is the runtime type of the value, not the declared
                    // property type.
                    result.Add(new Property {Id = propId, Type = propValue.GetType(), Value = propValue});
                }

                return result.ToArray();
            }

            // One specification asking for All properties of the device object.
            List<ReadAccessSpecification> readAccessSpecifications = new List<ReadAccessSpecification>
                                                                     {
                                                                         new ReadAccessSpecification(objectId,
                                                                                                     new List<BacNetPropertyReference>
                                                                                                     {
                                                                                                         new BacNetPropertyReference(PropertyIdEnum.All, null)
                                                                                                     })
                                                                     };

            // Failures inside ReadPropertyMultiple are logged and swallowed, so the list can come
            // back empty.
            List<ReadAccessResult> accessResults = await ReadPropertyMultiple(device, readAccessSpecifications, ct);
            // First throws InvalidOperationException if no result matches the device object, such
            // as when that single request failed.
            List<ReadPropertyAccessResult> propertyAccessResults = accessResults.First(acr => acr.ObjectIdentifier == objectId).Results;

            foreach (ReadPropertyAccessResult readPropertyAccessResult in propertyAccessResults)
            {
                ct.ThrowIfCancellationRequested();

                object propValue;
                // The value already came with the response, so supported properties need no extra
                // read here.
                if (_support.IsSupported(ObjectTypeEnum.Device, readPropertyAccessResult.PropertyId))
                    propValue = readPropertyAccessResult.Value.GetValue();
                else
                {
                    BACNet.Support.PropertyInfo propType = _support.GetPropertyInfo(ObjectTypeEnum.Device, readPropertyAccessResult.PropertyId);
                    if (propType != null)
                    {
                        propValue = _support.GetDefaultValue(propType.ValueType);
                    }
                    else
                    {
                        continue;
                    }
                }

                result.Add(new Property {Id = readPropertyAccessResult.PropertyId, Type = propValue.GetType(), Value = propValue});
            }

            return result.ToArray();
        }

        /// <summary>
        /// Reads ObjectList from the device, creates a placeholder object per entry, then fills
        /// each placeholder from a ReadPropertyMultiple for All.
        /// </summary>
        public async Task<List<ObjectBase>> GetObjects(DeviceDescription device, CancellationToken ct)
        {
            ObjectIdentifier devObjId = new ObjectIdentifier(ObjectTypeEnum.Device, device.Id.DeviceNumber);

            // The ObjectList is read whole, without an array index.
            BACNet.Models.PropertyValue pv = await ReadPropertyAsync(device, devObjId, PropertyIdEnum.ObjectList, null, ct);
            BACNet.Models.Array<ObjectIdentifier> subObjects = pv as BACNet.Models.Array<ObjectIdentifier>;
            // Entries whose creation throws ApplicationException are dropped rather than failing
            // the call.
            List<ObjectBase> result = subObjects
                .Select(subObj =>
                        {
                            try
                            {
                                return CreateDummy(subObj);
                            }
                            catch (ApplicationException)
                            {
                                return null;
                            }
                        })
                .Where(subObj => subObj != null)
                .ToList();

            // One specification per object; ReadPropertyMultiple sends each as its own request.
            List<ReadAccessSpecification> readAccessSpecifications = result
                .Select(subObject => new ReadAccessSpecification(subObject.ObjectIdentifier, new List<BacNetPropertyReference> {new BacNetPropertyReference(PropertyIdEnum.All, null)}))
                .ToList();

            // Objects whose request failed simply have no entry here and keep their unfilled
            // placeholder.
            List<ReadAccessResult> propertyValues = await ReadPropertyMultiple(device, readAccessSpecifications, ct);

            foreach (ReadAccessResult propertyValue in propertyValues)
            {
                // Single throws if the object list held the same identifier twice, or if the
                // device answered for an object not in the list.
                ObjectBase subObject = result.Single(obj => obj.ObjectIdentifier == propertyValue.ObjectIdentifier);
                foreach (ReadPropertyAccessResult propertyAccessResult in propertyValue.Results)
                {
                    // Properties without type information in the shared SupportInformation
                    // instance are skipped rather than assigned.
                    BACNet.Support.PropertyInfo propInfo = SupportInformation.Instance.GetPropertyInfo(propertyValue.ObjectIdentifier.ObjectType, propertyAccessResult.PropertyId);
                    if (propInfo == null)
                    {
                        continue;
                    }
                    subObject.AssignProperty(propertyAccessResult.PropertyId, propertyAccessResult.Value);
                }
            }

            return result;
        }

        /// <summary>
        /// Wraps the identifier in a DummyObject that GetObjects then fills with properties.
        /// </summary>
        private ObjectBase CreateDummy(ObjectIdentifier objId)
        {
            return new DummyObject(objId);
        }

        /// <summary>
        /// Resolves the device from Devices by id and MAC, then reads its objects.
        /// </summary>
        public async Task<List<ObjectBase>> GetObjects(GlobalDeviceId deviceId, byte[] mac, CancellationToken ct)
        {
            return await GetObjects(GetDevice(deviceId, mac), ct);
        }

        /// <summary>
        /// Both the id and the MAC bytes must match a cached description; the first match wins when
        /// duplicates exist.
        /// </summary>
        private DeviceDescription GetDevice(GlobalDeviceId deviceId, byte[] mac)
        {
            DeviceDescription device = Devices.FirstOrDefault(dev => dev.Id == deviceId && dev.MacAddress.SequenceEqual(mac));

            if (device == null)
                throw new ApplicationException($"Device not found. Id {deviceId}");

            return device;
        }

        /// <summary>
        /// Looks the device up by id and MAC, then delegates to the overload below.
        /// </summary>
        private async Task<List<ReadAccessResult>> ReadPropertyMultiple(GlobalDeviceId deviceId, byte[] mac, List<ReadAccessSpecification> readAccessSpecifications, CancellationToken ct)
        {
            return await ReadPropertyMultiple(GetDevice(deviceId, mac), readAccessSpecifications, ct);
        }

        /// <summary>
        /// Sends one confirmed request per specification, one after another, and collects every
        /// returned access result. A failed request is logged and skipped, so the result may hold
        /// fewer entries than specifications.
        /// </summary>
        private async Task<List<ReadAccessResult>> ReadPropertyMultiple(DeviceDescription device, List<ReadAccessSpecification> readAccessSpecifications, CancellationToken ct)
        {
            List<ReadAccessResult> result = new List<ReadAccessResult>();
            foreach (ReadAccessSpecification readAccessSpecification in readAccessSpecifications)
            {
                Logger?.Write(Resources.ReadProp + readAccessSpecification.ObjectIdentifier.ObjectType + "-" + readAccessSpecification.ObjectIdentifier.InstanceNumber);

                // This check sits outside the try, so it propagates; a cancellation raised inside
                // RequestAsync is caught and logged, and the next iteration's check then throws.
                ct.ThrowIfCancellationRequested();

                // Each request carries exactly one specification, so a failing object loses only
                // its own results.
                ReadPropertyMultipleRequest srequest = new ReadPropertyMultipleRequest(new[] {readAccessSpecification});

                ConfServRequest request = GetServiceRequest(device, srequest);

                try
                {
                    // The ack is decoded with the ReadPropertyMultiple parser if it arrived raw.
                    ConfServConfirm confirm = await AppLayer.ClientUser.RequestAsync(request, ct);

                    ReadPropertyMultipleAck readPropertyMultipleAck = GetServiceAck<ReadPropertyMultipleAck>(confirm.ServiceAck);
                    result.AddRange(readPropertyMultipleAck.ReadAccessResults);
                }
                catch (Exception e)
                {
                    Logger.Write(e.Message);
                }
            }
            // Results keep the order of the specifications that succeeded.
            return result;
        }

        /// <summary>
        /// Resolves the device by id and MAC, then reads the property; idx selects an array
        /// element, and null reads the whole property.
        /// </summary>
        public async Task<BACNet.Models.PropertyValue> ReadPropertyAsync(GlobalDeviceId deviceId, byte[] mac, ObjectIdentifier objectId, PropertyIdEnum propertyId, uint? idx, CancellationToken ct)
        {
            return await ReadPropertyAsync(GetDevice(deviceId, mac), objectId, propertyId, idx, ct);
        }

        /// <summary>
        /// Sends one ReadProperty and returns the decoded value, or throws when the confirm carries
        /// an error or neither an ack nor an error.
        /// </summary>
        public async Task<BACNet.Models.PropertyValue> ReadPropertyAsync(DeviceDescription device, ObjectIdentifier objectId, PropertyIdEnum propertyId, uint? idx, CancellationToken ct)
        {
            ReadPropertyRequest srequest = new ReadPropertyRequest
                                           {
                                               ObjectIdentifier = objectId,
                                               PropertyIdentifier = propertyId,
                                               PropertyArrayIndex = idx
                                           };

            ConfServRequest request = GetServiceRequest(device, srequest);
            ConfServConfirm confirm = await AppLayer.ClientUser.RequestAsync(request, ct);

            // An ack takes precedence; its value is decoded with the ReadProperty parser if it
            // arrived raw.
            if (confirm.ServiceAck != null)
            {
                ReadPropertyAck readPropAck = GetServiceAck<ReadPropertyAck>(confirm.ServiceAck);

                return readPropAck.PropertyValue;
            }

            // Only errors of type Error produce the detailed message; any other error content
            // falls through to the no-answer exception.
            if (confirm.Error != null && confirm.Error is Error)
            {
                Error e = confirm.Error as Error;

                // The message includes the error class and code, the device number, the network
                // and the router the network layer reports for it; the router part is null when
                // the client is not a ClientUser.
                throw new Exception(string.Format(Resources.ErrorDescription, e.Class, e.Code, device.Id.DeviceNumber, device.Id.NetworkAddress, (AppLayer.ClientUser as ClientUser)?.Network.GetRouter(device.Id.NetworkAddress)));
            }

            // Reached when the confirm holds neither an ack nor an Error.
            throw new Exception(string.Format(Resources.NoAnswerDescription, device.Id.DeviceNumber, device.Id.NetworkAddress, (AppLayer.ClientUser as ClientUser)?.Network.GetRouter(device.Id.NetworkAddress)));
        }

        /// <summary>
        /// Same addressing as any confirmed request; only the service choice marks it as
        /// ReadPropertyMultiple.
        /// </summary>
        private ConfServRequest GetServiceRequest(DeviceDescription device, ReadPropertyMultipleRequest request)
        {
            ConfServRequest srequest = GetRequestBase(device, request);
            srequest.ServiceChoice = ConfirmedServiceChoiceEnum.ReadPropertyMultiple;

            return srequest;
        }

        /// <summary>
        /// Same addressing as any confirmed request; only the service choice marks it as
        /// ReadProperty.
        /// </summary>
        private ConfServRequest GetServiceRequest(DeviceDescription device, ReadPropertyRequest request)
        {
            ConfServRequest srequest = GetRequestBase(device, request);
            srequest.ServiceChoice = ConfirmedServiceChoiceEnum.ReadProperty;

            return srequest;
        }

        /// <summary>
        /// Builds the addressed envelope shared by both confirmed services; callers set
        /// ServiceChoice afterwards.
        /// </summary>
        private ConfServRequest GetRequestBase(DeviceDescription device, ConfirmedServiceRequest request)
        {
            ConfServRequest srequest = new ConfServRequest();
            // A network number of 0, which a search stores when an I-Am came without a source
            // network, is sent as no network, so only the MAC addresses the device.
            srequest.Da = new NlAddress
                          {
                              Net = device.Id.NetworkAddress != 0 ? device.Id.NetworkAddress : (ushort?) null,
                              MacAddress = device.MacAddress
                          };
            // All confirmed requests use normal message priority.
            srequest.Np = PriorityEnum.NormalMessage;
            srequest.Request = request;
            return srequest;
        }

        /// <summary>
        /// Cache of discovered devices filled by both searches and read by GetDevice; as an
        /// ObservableCollection it raises change notifications on each add.
        /// </summary>
        public ObservableCollection<DeviceDescription> Devices { get; } = new ObservableCollection<DeviceDescription>();
    }
}
