/*
 * Extends a PDU with an invoke id: encoding appends that one byte after the base PDU bytes, and
 * equality and hashing include it alongside the base comparison.
 */
using System.Collections.Generic;
using BACNet.Utils;

namespace BACNet
{
    public class TrackedPdu : Pdu
    {
        public byte InvokeId { get; set; }

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();
            // Subclasses that call this first place their own bytes after the invoke id.
            bytes.Add(InvokeId);
            return bytes;
        }

        protected bool Equals(TrackedPdu other)
        {
            return base.Equals(other) && InvokeId == other.InvokeId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TrackedPdu) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ InvokeId.GetHashCode();
            }
        }
    }
}
