// Stand-in for a BACnet device on the network. No device is here, so this one is built from the
// stack's own device side (DeviceObject, its object models, ServerUser and
// RemoteDeviceManagementService) and shares the host's stack and socket. Every answer comes from
// its objects.
using System.IO;
using System.Linq;
using BACNet.Application;
using BACNet.Models;
using BACNet.Network;
using BACNet.Parsing;
using BACNet.Services;

namespace BACNet.Stubs
{
    public class BacnetDevice
    {
        public DeviceObject Device { get; }
        private readonly ILayer _layer;
        private readonly RemoteDeviceManagementService _rdm;

        public BacnetDevice(uint instanceNumber, ILayer layer, ILogger logger)
        {
            Device = new DeviceObject(instanceNumber);
            // This device always holds just these two fixed objects, an analog input reading 21.5
            // and a binary value, whatever device it answers for.
            Device.AddObject(new AnalogInput(1) { PresentValue = 21.5f });
            Device.AddObject(new BinaryValue(1));
            _layer = layer;
            _rdm = new RemoteDeviceManagementService(logger, layer);
            layer.ServerUser.UnconfirmedServiceIndication += (s, e) => OnUnconfirmedRequest(e);
            layer.ServerUser.ConfirmedServiceIndication += (s, e) => OnConfirmedRequest(e);
        }

        private void OnUnconfirmedRequest(UnconfServIndication e)
        {
            if (e.ServiceChoice != UnconfirmedServiceChoiceEnum.WhoIs)
                return;
            var whoIs = (WhoIsRequest) new WhoIsServiceParser().Parse(new MemoryStream(((UnSpecifiedUnconfirmedServiceRequest) e.Request).Content));
            var instance = Device.ObjectIdentifier.InstanceNumber;
            if (instance < (whoIs.LowLimit ?? 0) || instance > (whoIs.HighLimit ?? uint.MaxValue))
                return;

            _rdm.IAmDevice(new IAmRequest
            {
                IamDeviceIdentifier = Device.ObjectIdentifier,
                MaxApduLengthAccepted = Device.MaxApduLengthAccepted,
                SegmentationSupported = Device.SegmentationSupported,
                VendorId = Device.VendorId
            }, new Ici { DestinationAddress = e.Sa, NetworkPriority = PriorityEnum.NormalMessage });
        }

        private void OnConfirmedRequest(ConfServIndication e)
        {
            var content = new MemoryStream(((UnSpecifiedConfirmedServiceRequest) e.Request).Content);
            var response = new ConfServResponse(e);
            try
            {
                if (e.ServiceChoice == ConfirmedServiceChoiceEnum.ReadProperty)
                {
                    var request = (ReadPropertyRequest) new ReadPropertyRequestParser().Parse(content);
                    response.ServiceResponse = new ServiceResponse(new ReadPropertyAck
                    {
                        ObjectIdentifier = request.ObjectIdentifier,
                        PropertyIdentifier = request.PropertyIdentifier,
                        PropertyArrayIndex = request.PropertyArrayIndex,
                        PropertyValue = Find(request.ObjectIdentifier).ReadProperty(request.PropertyIdentifier, request.PropertyArrayIndex)
                    });
                }
                else if (e.ServiceChoice == ConfirmedServiceChoiceEnum.ReadPropertyMultiple)
                {
                    var request = (ReadPropertyMultipleRequest) new ReadPropertyMultipleRequestParser().Parse(content);
                    response.ServiceResponse = new ServiceResponse(new ReadPropertyMultipleAck(request.ReadAccessSpecifications.Select(spec =>
                        new ReadAccessResult(spec.ObjectIdentifier, Find(spec.ObjectIdentifier).ReadPropertyMultiple(spec.ListOfPropertyReferences)))));
                }
                else
                    response.ServiceResponse = new ServiceResponse(RejectReasonEnum.UnrecognizedService);
            }
            catch (ObjectNotFoundException)
            {
                response.ServiceResponse = new ServiceResponse(new Error(Error.ClassEnum.Object, Error.CodeEnum.UnknownObject));
            }
            catch (PropertyException)
            {
                response.ServiceResponse = new ServiceResponse(new Error(Error.ClassEnum.Property, Error.CodeEnum.UnknownProperty));
            }
            _layer.ServerUser.Send(response);
        }

        private ObjectBase Find(ObjectIdentifier id)
        {
            return id == Device.ObjectIdentifier ? (ObjectBase) Device : Device.Get(id);
        }
    }
}
