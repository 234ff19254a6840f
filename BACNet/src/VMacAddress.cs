/*
 * A six-byte virtual MAC address: four address bytes, then a two-byte port in network order. Port
 * converts through NetHelper. Address reads and writes its four bytes in host order through
 * BitConverter, with no reordering. ToString prints the four bytes dotted, then the port.
 */
using System.Linq;

namespace BACNet
{
    public class VMacAddress: MacAddressBase
    {
        private const int AddressLength = 4;
        private const int PortLength = 2;


        public ushort Port
        {
            get
            {
                // Port 47808 (0xBAC0) is stored as BA C0 and read back as 47808 on any host.
                var temp =NetHelper.ToLocalFormat( _macAddress.Skip(AddressLength).Take(PortLength).ToArray());
                return System.BitConverter.ToUInt16(temp,0);
            }
            set
            {
                var temp= System.BitConverter.GetBytes(value).ToNetFormat();
                for (int i = 0; i < PortLength; i++)
                    _macAddress[AddressLength + i] = temp[i];
            }
        }

        public uint Address
        {
            get
            {
                var temp = _macAddress.Take(AddressLength).ToArray();
                return System.BitConverter.ToUInt32(temp, 0);
            }
            set
            {
                var temp = System.BitConverter.GetBytes(value);
                for (int i = 0; i < AddressLength; i++)
                    _macAddress[ i] = temp[i];
            }
        }

        byte[] _macAddress=  new byte[6];

        public VMacAddress(byte[] macAddress)
        {
            // The caller's array is kept, not copied. The Port and Address setters write into it,
            // and Port needs it to be at least six bytes long.
            _macAddress = macAddress;
        }

        public VMacAddress()
        {
        }

        /// <summary>
        /// Copies the first four bytes of ipAddressBytes, so the array needs at least four bytes.
        /// </summary>
        public VMacAddress(byte[]ipAddressBytes, ushort port)
        {
            for (int i = 0; i < 4; i++)
                _macAddress[i] = ipAddressBytes[i];
            Port = port;
        }


        public override byte[] GetBytes()
        {
            // Returns the internal array itself, so a caller who changes it changes this address.
            return _macAddress;
        }

        public override string ToString()
        {
            return $"{_macAddress[0]}.{_macAddress[1]}.{_macAddress[2]}.{_macAddress[3]}:{Port}";
        }
    }
}
