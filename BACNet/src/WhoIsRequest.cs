/*
 * Encodes a Who-Is request: the base unconfirmed bytes, then an optional low limit as context tag
 * 0 and an optional high limit as context tag 1.
 */
using System.Collections.Generic;

namespace BACNet
{
    public class WhoIsRequest : UnConfirmedServiceRequest
    {
        public uint? LowLimit { get; set; }

        public uint? HighLimit { get; set; }

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();

            var tags = new List<Tag>();
            
            // Each limit is written only when set, so setting just one emits just that tag.
            if (LowLimit.HasValue)
                tags.Add(new UIntValue(LowLimit.Value).ToApplicationTags()[0].ToContextTag(0));

            if (HighLimit.HasValue)
                tags.Add(new UIntValue(HighLimit.Value).ToApplicationTags()[0].ToContextTag(1));

            foreach (var tag in tags)
                bytes.AddRange(tag.GetBytes());

            return bytes;
        }
    }
}
