/*
 * Collects the per-object results of a multiple-property read and encodes them by concatenating
 * each result's bytes in list order. The list property cannot be reassigned, but its contents can
 * change. Equality compares the results through EnumHlp.EnumEqls, and the hash comes from EnumHash
 * over the same elements.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Utils;
// ReSharper disable InconsistentNaming

namespace BACNet
{
    public class ReadPropertyMultipleAck : ConfirmedServiceAck
    {
        public List<ReadAccessResult> ReadAccessResults { get; } = new List<ReadAccessResult>();

        /// <summary>
        /// A null argument leaves an empty list; otherwise the results are added to the owned list,
        /// so later additions to or removals from the source sequence are not seen.
        /// </summary>
        public ReadPropertyMultipleAck(IEnumerable<ReadAccessResult> readAccessResults=null)
        {
            if (readAccessResults == null) 
                return;
            foreach (var rar in readAccessResults) ReadAccessResults.Add(rar);
        }

        public override List<byte> GetBytes() 
            => ReadAccessResults.SelectMany(rar => rar.GetBytes()).ToList();
        protected bool Equals(ReadPropertyMultipleAck other) => EnumHlp.EnumEqls(ReadAccessResults, other.ReadAccessResults);

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            return obj.GetType() == GetType() && Equals((ReadPropertyMultipleAck) obj);
        }

        /// <summary>
        /// The hash comes from the list's elements, so equal acks hash alike.
        /// </summary>
        public override int GetHashCode() => ReadAccessResults.EnumHash();

        public static bool operator ==(ReadPropertyMultipleAck left, ReadPropertyMultipleAck right) => Equals(left, right);

        public static bool operator !=(ReadPropertyMultipleAck left, ReadPropertyMultipleAck right) => !Equals(left, right);
    }
}
