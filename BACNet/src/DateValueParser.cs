/*
 * Decodes date property values from 4-byte application tags. Each byte is year, month, day or
 * weekday, and 0xFF marks a field as unspecified, giving null. ParseArray decodes every sub-tag in
 * the same way.
 */
namespace BACNet
{
    public class DateValueParser : PropValueParserBase
    {
        public override Models.PropertyValue Parse(ComplexTag tag)
        {
            if (tag.SubTags.Length != 1) throw new ParsingException("Expected 1 tag of value");
            return GetDatePropertyValue((AppTag)tag.SubTags[0]);
        }

        internal DateValue GetDatePropertyValue(AppTag appTag)
        {
            // A Null application tag gives a null value instead of an error, so an array can hold
            // null entries.
            if (appTag.TagType == AppTag.TypeEnum.Null) return null;

            if (appTag.TagType != AppTag.TypeEnum.Date) throw new ParsingException($"Expected tag of type {AppTag.TypeEnum.Date}");
            // Exactly four content octets are needed: year, month, day, weekday.
            if (appTag.Content.Length != 4) throw new ParsingException("The length of the tag does not meet expectations : 4");
            var year = appTag.Content[0];
            var month = appTag.Content[1];
            var day = appTag.Content[2];
            var weekday = appTag.Content[3];

            // The year byte is counted from 1900, so 0x7B (123) gives 2023. An unspecified year
            // stays null, because null + 1900 is null.
            return new DateValue(ToNullable(year)+1900, ToNullable(month), ToNullable(day), ToNullable(weekday));
        }

        public int? ToNullable(int val)
        {
            // 0xFF is the "unspecified" marker for any date or time field.
            return val == 0xff ? null : (int?)val;
        }

        public override Models.ArrayBase ParseArray(ComplexTag tag)
        {
            var array = new Models.Array<DateValue>();
            // Each sub-tag must be an AppTag, or the cast in the foreach throws.
            foreach (AppTag subTag in tag.SubTags)
            {
                array.Add(GetDatePropertyValue(subTag));
            }
            return array;
        }
    }
}
