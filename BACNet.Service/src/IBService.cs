using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Models;

namespace BACNet
{
    /// <summary>
    /// BACnet client service: finds devices and reads their properties and objects.
    /// </summary>
    public interface IBService
    {
        Task<DeviceDescription> FindDevice(IPAddress addr, CancellationToken cancellationToken);
        Task<List<DeviceDescription>> FindDevices(uint? lowLimit, uint? highLimit, CancellationToken cancellationToken);
        Task<Property[]> GetAllProperties(GlobalDeviceId deviceId, byte[] mac, CancellationToken ct);
        Task<Property[]> GetAllProperties(DeviceDescription device, CancellationToken ct);
        Task<List<ObjectBase>> GetObjects(GlobalDeviceId deviceId, byte[] mac, CancellationToken ct);
        Task<List<ObjectBase>> GetObjects(DeviceDescription device, CancellationToken ct);
        Task<PropertyValue> ReadPropertyAsync(GlobalDeviceId deviceId, byte[] mac, ObjectIdentifier objectId, PropertyIdEnum propertyId, uint? idx, CancellationToken ct);
        Task<PropertyValue> ReadPropertyAsync(DeviceDescription device, ObjectIdentifier objectId, PropertyIdEnum propertyId, uint? idx, CancellationToken ct);
        T GetUServiceRequest<T>(UnConfirmedServiceRequest request) where T : UnConfirmedServiceRequest;
        T GetServiceAck<T>(ConfirmedServiceAck serviceAck) where T : ConfirmedServiceAck;
        ObservableCollection<DeviceDescription> Devices { get; }
    }

    /// <summary>
    /// One property of a device as GetAllProperties returns it.
    /// </summary>
    public class Property
    {
        public PropertyIdEnum Id { get; set; }
        public System.Type Type { get; set; }
        public object Value { get; set; }
    }

    /// <summary>
    /// Placeholder for an object of a device; GetObjects assigns the properties it reads.
    /// </summary>
    public class DummyObject : ObjectBase
    {
        public DummyObject(ObjectIdentifier objectIdentifier) : base(objectIdentifier)
        {
        }
    }
}
