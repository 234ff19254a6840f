/*
 * Wraps a bool as a property value, returning it boxed from GetValue and encoding it as a single
 * Boolean application tag.
 */
using BACNet.Models;

namespace BACNet
{
    public class BoolValue : PropertyValue
    {
        public bool Value { get; set; }

        public BoolValue()
        {
        }

        public BoolValue(bool value)
        {
            Value = value;
        }

        public override object GetValue()
        {
            return Value;
        }

        public override AppTag[] ToApplicationTags()
        {
            // The content is one byte: 0x01 for true, 0x00 for false.
            var tag = new AppTag
            {
                TagType = AppTag.TypeEnum.Boolean,
                Content = Value ? new byte[] {0x01} : new byte[] {0x00}
            };

            return new[] {tag};
        }
    }
}
