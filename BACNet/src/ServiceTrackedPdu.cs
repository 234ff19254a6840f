/*
 * Adds a confirmed service choice to a tracked PDU. Its bytes are the base bytes, then whatever a
 * subclass returns from GetSegmentedSection, then the service choice as one byte. Equality and
 * hashing extend the base comparison with the service choice.
 */
using System.Collections.Generic;

namespace BACNet
{
    public abstract class ServiceTrackedPdu : TrackedPdu
    {
        public ConfirmedServiceChoiceEnum ServiceChoice { get; set; }

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();
            bytes.AddRange(GetSegmentedSection());
            bytes.Add((byte) ServiceChoice);
            return bytes;
        }

        /// <summary>
        /// Subclasses override this to insert bytes between the base bytes and the service choice;
        /// the default inserts none.
        /// </summary>
        protected virtual byte[] GetSegmentedSection()
        {
            return new byte[0];
        }

        protected bool Equals(ServiceTrackedPdu other)
        {
            return base.Equals(other) && ServiceChoice == other.ServiceChoice;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((ServiceTrackedPdu) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                return (base.GetHashCode()*397) ^ (int) ServiceChoice;
            }
        }
    }
}
