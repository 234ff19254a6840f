/*
 * Builds the byte form of a virtual link message: a four-byte control header (fixed type byte,
 * function code, 16-bit length) and, for BvlPdu, the message bytes after it. BvlPdu.GetBytes calls
 * the base GetBytes, which takes the header list from BVLCI, and then appends Message. Length is
 * not worked out from the payload here, so callers must set it.
 */
using System.Collections.Generic;

namespace BACNet
{
    class BacNetVirtualLinkMessage
    {
        public BacnetVirtualLinkControlInformation BVLCI;

        public virtual List<byte> GetBytes()
        {
            // BVLCI must be set before this is called.
            return BVLCI.GetBytes();
        }
    }

    public class BacnetVirtualLinkControlInformation
    {
        public const byte Type = 0b1000_0001;

        public FunctionEnum Function;

        public ushort Length;

        public List<byte> GetBytes()
        {
            var list = new List<byte>()
            {
                Type,
                (byte)Function,
                (byte)((Length&0xFF00)>>8),
                (byte)(Length  &0x00FF)
            };

            return list;
        }

        public enum FunctionEnum
        {
            BvlcResult = 0x00,
            WriteBroadcastDistributioinTable = 0x01,
            ReadBroadcastDistributionTable = 0x02,
            ReadBroadcastDistributionTableAck = 0x03,
            ForwardedNpdu = 0x04,
            RegisterForeignDevice = 0x05,
            ReadForeignDeviceTable = 0x06,
            ReadForeignDeviceTableAck = 0x07,
            DeleteForeignDeviceTableEntry = 0x08,
            DistributeBroadcastToNetwork = 0x09,
            OriginalUnicastNpdu = 0x0A,
            OriginalBroadcastNpdu = 0x0B,
            SecureBvll = 0x0C,
        }
    }



    class BvlPdu : BacNetVirtualLinkMessage
    {
        public List<byte> Message;

        public override List<byte> GetBytes()
        {
            // The header list is built fresh on each call, so appending the message changes only
            // this result.
            var list = base.GetBytes();
            list.AddRange(Message);
            return list;
        }
    }
}
