/*
 * Reject PDU: the tracked-PDU bytes from the base, then one reject-reason byte. Its equality and
 * hash take the base values and add the reason.
 */
using System.Collections.Generic;

namespace BACNet
{
    public class RejectPdu : TrackedPdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.Reject;

        public RejectReasonEnum RejectReason { get; set; }


        protected bool Equals(RejectPdu other)
        {
            return base.Equals(other) && RejectReason == other.RejectReason;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((RejectPdu) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ (int) RejectReason;
                return hashCode;
            }
        }

        public override List<byte> GetBytes()
        {
            var list = base.GetBytes();
            // The reason goes after all base bytes as a single byte. The cast keeps only its low
            // eight bits.
            list.Add((byte)RejectReason);
            return list;
        }
    }
}
