/*
 * Unconfirmed request PDU: the base PDU bytes, then one service-choice byte, then the bytes of the
 * service request. UnConfirmedServiceRequest is the base class for request bodies. By default it
 * writes no bytes and reports Specified as true. Equality compares the service choice and, through
 * static object.Equals, the request, so two null requests are equal.
 */
using System.Collections.Generic;
using BACNet.Parsing;

namespace BACNet
{
    public class UnconfirmedRequestPdu : Pdu
    {
        public override PduTypeEnum PduType => PduTypeEnum.UnconfirmedRequest;

        public UnconfirmedServiceChoiceEnum ServiceChoice { get; set; }
        public UnConfirmedServiceRequest ServiceRequest { get; set; }

        protected bool Equals(UnconfirmedRequestPdu other)
        {
            return base.Equals(other) && ServiceChoice == other.ServiceChoice && Equals(ServiceRequest, other.ServiceRequest);
        }

        public override bool Equals(object obj)
        {
            if (obj is null) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            return Equals((UnconfirmedRequestPdu) obj);
        }

        public override int GetHashCode()
        {
            unchecked
            {
                var hashCode = base.GetHashCode();
                hashCode = (hashCode*397) ^ (ServiceRequest?.GetHashCode() ?? 0);
                hashCode = (hashCode*397) ^ (int) ServiceChoice;
                return hashCode;
            }
        }

        public override List<byte> GetBytes()
        {
            var list = base.GetBytes();
            list.Add((byte)ServiceChoice);
            // ServiceRequest must be set, because its bytes are always appended.
            list.AddRange(ServiceRequest.GetBytes());
            return list;
        }
    }

    public abstract class UnConfirmedServiceRequest
    {
        /// <summary>
        /// Subclasses can override this. The base class always reports true.
        /// </summary>
        public virtual bool Specified => true;

        public virtual List<byte> GetBytes()
        {
            return new List<byte>();
        }
    }

   
}
