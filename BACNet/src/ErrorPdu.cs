/*
 * Error PDU model that serializes the tracked-PDU header from the base class followed by the
 * error's own bytes, and compares and hashes by both.
 */
namespace BACNet
{
    using System.Collections.Generic;

    public class ErrorPdu : ServiceTrackedPdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.Error;
        public ErrorBase Error { get; set; }

        public override List<byte> GetBytes()
        {
            List<byte> buf = base.GetBytes();
            // Error must be set before serializing, since its bytes are appended directly.
            buf.AddRange(Error.GetBytes());
            return buf;
        }

        protected bool Equals(ErrorPdu other)
        {
            return base.Equals(other) && Equals(Error, other.Error);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != this.GetType()) return false;
            return Equals((ErrorPdu) obj);
        }

        public override int GetHashCode()
        {
            unchecked {
                int hashCode = base.GetHashCode();
                // A null Error hashes as 0, consistent with Equals treating two null Errors as
                // equal.
                hashCode = (hashCode*397) ^ (Error?.GetHashCode() ?? 0);
                return hashCode;
            }
        }
    }
}
