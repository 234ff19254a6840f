/*
 * Decodes date-time property values. Each value is a pair of application tags, a date followed by
 * a time, and the date and time parsers it holds decode them.
 */
namespace BACNet
{
    public class DateTimeValueParser : PropValueParserBase
    {
        public override Models.PropertyValue Parse(ComplexTag tag)
        {
            // A single value must be exactly one date tag and one time tag.
            if (tag.SubTags.Length != 2) throw new ParsingException("Expected 2 tags of value");
            var date = DateParser.GetDatePropertyValue((AppTag)tag.SubTags[0]);
            var time = TimeParser.GetTimePropertyValue((AppTag)tag.SubTags[1]);
            return new DateTimeValue{Value=new BDateTime{Date=date.Value,Time=time.Value}};
        }

        public override Models.ArrayBase ParseArray(ComplexTag tag)
        {
            var array = new Models.Array<DateTimeValue>();
            // Sub-tags are read two at a time, date then time, and a lone trailing tag is skipped;
            // for example, five sub-tags give two values.
            for (var i = 0; i + 1 < tag.SubTags.Length; i += 2)
            {
                var date = DateParser.GetDatePropertyValue((AppTag)tag.SubTags[i]);
                var time = TimeParser.GetTimePropertyValue((AppTag)tag.SubTags[i + 1]);
                array.Add(new DateTimeValue{Value=new BDateTime{Date=date.Value,Time=time.Value}});
            }
            return array;
        }

        private DateValueParser DateParser = new DateValueParser();
        private TimeValueParser TimeParser = new TimeValueParser();
    }
}
