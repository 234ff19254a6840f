/*
 * Encodes an I-Am announcement: after the base unconfirmed-request bytes it writes four
 * application tags in fixed order: device identifier, max APDU length, segmentation support and
 * vendor id.
 */
using System.Collections.Generic;
using System.Linq;
using BACNet.Models;

namespace BACNet
{
    public class IAmRequest : UnConfirmedServiceRequest
    {
        public ObjectIdentifier IamDeviceIdentifier { get; set; }

        public uint MaxApduLengthAccepted { get; set; }

        public SegmentationEnum SegmentationSupported { get; set; }

        public ushort VendorId { get; set; }

        public override List<byte> GetBytes()
        {
            var bytes = base.GetBytes();

            // IamDeviceIdentifier must be set; the order of these tags is their order in the
            // output.
            var tags = new List<Tag>
            {
                IamDeviceIdentifier.ToApplicationTags().First(),
                new UIntValue(MaxApduLengthAccepted).ToApplicationTags().First(),
                new EnumValue<SegmentationEnum>(SegmentationSupported).ToApplicationTags().First(),
                new UIntValue(VendorId).ToApplicationTags().First()
            };

            foreach (var tag in tags)
                bytes.AddRange(tag.GetBytes());

            return bytes;
        }
    }
}
