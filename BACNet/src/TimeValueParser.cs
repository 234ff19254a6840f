/*
 * Decodes time property values from 4-byte application tags. The bytes are hour, minute, second
 * and hundredths, and 0xFF marks a field as unspecified, giving null. A Null tag gives a null
 * value. ParseArray decodes every sub-tag in the same way.
 */
namespace BACNet
{
    public class TimeValueParser : PropValueParserBase
    {
        public override Models.PropertyValue Parse(ComplexTag tag)
        {
            if (tag.SubTags.Length != 1) throw new ParsingException("Expected 1 tag of value");
            return GetTimePropertyValue((AppTag)tag.SubTags[0]);
        }

        public TimeValue GetTimePropertyValue(AppTag appTag)
        {
            if (appTag.TagType == AppTag.TypeEnum.Null) return null;

            if (appTag.TagType != AppTag.TypeEnum.Time) throw new ParsingException($"Expected tag of type {AppTag.TypeEnum.Time}");
            // For example, 0x0E 0x1E 0xFF 0xFF gives 14:30 with the seconds and hundredths
            // unspecified.
            if (appTag.Content.Length != 4) throw new ParsingException("The length of the tag does not meet expectations : 4");
            var hour = appTag.Content[0];
            var minute = appTag.Content[1];
            var second = appTag.Content[2];
            var hundredth = appTag.Content[3];

            return new TimeValue(ToNullable(hour), ToNullable(minute), ToNullable(second), ToNullable(hundredth));
        }

        public int? ToNullable(int val)
        {
            return val == 0xff ? null : (int?)val;
        }

        public override Models.ArrayBase ParseArray(ComplexTag tag)
        {
            var array = new Models.Array<TimeValue>();
            // Every sub-tag must be an AppTag, or the foreach cast throws.
            foreach (AppTag subTag in tag.SubTags)
            {
                array.Add(GetTimePropertyValue(subTag));
            }
            return array;
        }
    }
}
