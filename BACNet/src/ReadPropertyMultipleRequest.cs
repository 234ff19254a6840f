/*
 * Lists the access specifications of a multiple-property read request and encodes them by
 * concatenating each specification's bytes in order. Equality requires the same specifications in
 * the same order, and the hash is taken over the list contents.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;


// ReSharper disable InconsistentNaming

namespace BACNet
{
    public class ReadPropertyMultipleRequest : ConfirmedServiceRequest
    {
        /// <summary>
        /// The setter allows a null list, and encoding then yields no bytes; an empty list also
        /// yields none.
        /// </summary>
        public override List<byte> GetBytes() 
            => ReadAccessSpecifications?.SelectMany(ras => ras.GetBytes()).ToList()??new List<byte>();

        public List<ReadAccessSpecification> ReadAccessSpecifications { get; set; } = new List<ReadAccessSpecification>();

        /// <summary>
        /// Elements are added to the initialised list, so a null argument leaves an empty request.
        /// </summary>
        public ReadPropertyMultipleRequest(IEnumerable<ReadAccessSpecification> readAccessSpecifications=null)
        {
            if (readAccessSpecifications == null) 
                return;
            foreach (var ras in readAccessSpecifications) ReadAccessSpecifications.Add(ras);
        }

        protected bool Equals(ReadPropertyMultipleRequest other) 
            => ReadAccessSpecifications.SequenceEqual(other.ReadAccessSpecifications);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ReadPropertyMultipleRequest) obj);
        }

        /// <summary>
        /// Hashing uses the list's contents, so equal requests hash alike.
        /// </summary>
        public override int GetHashCode() => ReadAccessSpecifications.EnumHash();

        public static bool operator ==(ReadPropertyMultipleRequest left, ReadPropertyMultipleRequest right)
            => Equals(left, right);

        public static bool operator !=(ReadPropertyMultipleRequest left, ReadPropertyMultipleRequest right) => !Equals(left, right);
    }
}
