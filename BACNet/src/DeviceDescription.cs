/*
 * Gives device descriptions and global device ids value equality. DeviceDescription compares its
 * id, MAC bytes, APDU limit, segmentation, vendor and protocol revision. GlobalDeviceId compares
 * its network address and device number. The == and != operators go through static object.Equals,
 * which handles nulls and then calls the virtual override.
 */
using BACNet.Utils;

namespace BACNet
{
    public class DeviceDescription
    {
        public GlobalDeviceId Id { get; set; }
        public uint MaxApduLengthAccepted { get; set; }
        public SegmentationEnum SegmentationSupported { get; set; }
        public ushort VendorId { get; set; }
        public byte[] MacAddress { get; set; }
        public string IpAddress { get; set; }
        public UIntValue ProtocolRevision { get; set; }

        protected bool Equals(DeviceDescription other)
        {
            // MAC addresses are compared by content through EnumEqls. IpAddress is not compared,
            // so two descriptions that differ only in IP are equal.
            return Equals(Id, other.Id) && MacAddress.EnumEqls(other.MacAddress) && MaxApduLengthAccepted == other.MaxApduLengthAccepted && SegmentationSupported == other.SegmentationSupported && VendorId == other.VendorId && Equals(ProtocolRevision, other.ProtocolRevision);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            // The exact runtime type must match, so an instance of a subclass never equals a base
            // instance.
            if (obj.GetType() != GetType()) return false;
            return Equals((DeviceDescription) obj);
        }

        public override int GetHashCode()
        {
            // A null Id adds the seed 10 instead of a hash.
            var hashCode = Id?.GetHashCode() ?? 10;
            hashCode = (hashCode * 397) ^ (int)MaxApduLengthAccepted;
            hashCode = (hashCode * 397) ^ (int) SegmentationSupported;
            hashCode = (hashCode * 397) ^ VendorId.GetHashCode();
            hashCode = (hashCode * 397) ^ (ProtocolRevision?.GetHashCode() ?? 0);
            // A null MacAddress hashes like an empty one. Each MAC byte is folded in order.
            foreach (var b in MacAddress??new byte[0])
                hashCode = (hashCode * 397) ^ b.GetHashCode();

            return hashCode;
        }

        public static bool operator ==(DeviceDescription left, DeviceDescription right)
        {
            // Two nulls are equal, one null is unequal, and anything else goes to the overridden
            // Equals.
            return Equals(left, right);
        }

        public static bool operator !=(DeviceDescription left, DeviceDescription right)
        {
            return !Equals(left, right);
        }
    }

    public class GlobalDeviceId
    {
        public GlobalDeviceId()
        {
        }

        /// <summary>
        /// The network address defaults to 0 when only a device number is given.
        /// </summary>
        public GlobalDeviceId(uint deviceNumber, ushort networkAddress = 0)
        {
            DeviceNumber = deviceNumber;
            NetworkAddress = networkAddress;
        }

        public ushort NetworkAddress { get; set; }

        public uint DeviceNumber { get; set; }

        protected bool Equals(GlobalDeviceId other)
        {
            return NetworkAddress == other.NetworkAddress && DeviceNumber == other.DeviceNumber;
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((GlobalDeviceId) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Unchecked lets the multiply wrap around instead of throwing on overflow.
                return (NetworkAddress.GetHashCode()*397) ^ (int) DeviceNumber;
            }
        }

        public static bool operator ==(GlobalDeviceId left, GlobalDeviceId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(GlobalDeviceId left, GlobalDeviceId right)
        {
            return !Equals(left, right);
        }
    }
}
