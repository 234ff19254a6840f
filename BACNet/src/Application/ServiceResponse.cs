/*
 * Outcome a server hands back for a confirmed request: success with or without acknowledgement
 * data, an error, or a reject reason, chosen by the constructor used.
 */
#region

using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ServiceResponse
    {
        public bool IsSuccess { get; }
        /// <summary>
        /// A success with no ServiceAck is a simple acknowledgement; for example,
        /// ServiceResponse(true) gives IsSuccess and IsSimple both true.
        /// </summary>
        public bool IsSimple => IsSuccess && ServiceAck == null;
        public bool IsError => this.Error != null;
        public Error Error { get; }

        public ConfirmedServiceAck ServiceAck { get; }

        public bool IsRejected => RejectReason.HasValue;
        public RejectReasonEnum? RejectReason { get; }

        public ServiceResponse(ConfirmedServiceAck serviceAck)
        {
            this.ServiceAck = serviceAck;
            this.IsSuccess  = true;
        }

        public ServiceResponse(Error error)
        {
            this.Error = error;
        }

        /// <summary>
        /// The default false gives a response that is neither a success, an error nor a reject.
        /// </summary>
        public ServiceResponse(bool success = false)
        {
            this.IsSuccess = success;
        }

        public ServiceResponse(RejectReasonEnum rejectReason)
        {
            this.RejectReason = rejectReason;
        }

        protected bool Equals(ServiceResponse other)
        {
            return Equals(this.Error, other.Error) && this.IsSuccess == other.IsSuccess
                   && Equals(this.ServiceAck, other.ServiceAck) && Equals(this.RejectReason, other.RejectReason);
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj))return false;
            if (ReferenceEquals(this, obj))return true;
            // Exact type check: a subclass instance never equals a base instance.
            if (obj.GetType() != GetType())return false;

            return Equals((ServiceResponse)obj);
        }

        public override int GetHashCode()
        {
            // unchecked lets the multiplications overflow and wrap instead of throwing.
            unchecked
            {
                int hashCode = this.Error?.GetHashCode() ?? 0;
                hashCode = (hashCode*397) ^ this.IsSuccess.GetHashCode();
                hashCode = (hashCode*397) ^ (this.ServiceAck?.GetHashCode() ?? 0);
                hashCode = ((hashCode*307) ^ this.RejectReason?.GetHashCode()) ?? 0;
                return hashCode;
            }
        }

        public static bool operator ==(ServiceResponse left, ServiceResponse right)
        {
            return Equals(left, right);
        }

        public static bool operator !=(ServiceResponse left, ServiceResponse right)
        {
            return !Equals(left, right);
        }
    }
}
