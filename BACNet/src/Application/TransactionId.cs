/*
 * Key for a confirmed transaction, used by the ClientUser and ServerUser dictionaries. Two ids are
 * equal when their addresses are equal by NlAddress.Equals and their invoke ids match.
 */
using BACNet.Network;

namespace BACNet.Application
{
    /// <summary>
    /// Unique device identifier of confirmed transaction
    /// </summary>
    public class TransactionId
    {
        /// <summary>
        /// Source address
        /// </summary>
        public NlAddress Address { get; }
        /// <summary>
        /// From PDU
        /// </summary>
        public byte InvokeId { get; }

        /// <summary>
        /// Create new transaction id
        /// </summary>
        /// <param name="address">Source address</param>
        /// <param name="invokeId">From confirmed request</param>
        public TransactionId(NlAddress address, byte invokeId)
        {
            Address = address;
            InvokeId = invokeId;
        }

        protected bool Equals(TransactionId other)
        {
            return Equals(Address, other.Address) && InvokeId == other.InvokeId;
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((TransactionId)obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                // Example: invoke id 5 gives 15, then 15 × 397 = 5955 is XORed with the address
                // hash, or with 1 when Address is null.
                int hashCode = InvokeId.GetHashCode() + 10;
                hashCode = (hashCode*397) ^ (Address?.GetHashCode() ?? 1);

                return hashCode;
            }
        }

        /// <summary>
        /// The static Equals handles nulls, so comparing with null does not throw.
        /// </summary>
        public static bool operator ==(TransactionId left, TransactionId right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(TransactionId left, TransactionId right)
        {
            return !Equals(left, right);
        }
    }
}
