/*
 * Decodes a ReadPropertyMultiple acknowledgement. It reads the stream to its end as a series of
 * results, each made of context tag 0 (the object identifier) and tag 1 (a list). The list's
 * sub-tags are split into groups, each starting at a tag 2 (property id), with optional tags 3
 * (array index), 4 (value) and 5 (error). Each group becomes one ReadPropertyAccessResult. A value
 * is decoded only when the property is supported for the object's type, and its array index picks
 * between count, element and whole-array parsing.
 */
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class ReadPropertyMultipleAckParser : ServiceAckParserBase
    {
        public override ConfirmedServiceAck Parse(System.IO.Stream stream)
        {
            var tagDictionaries = new List<Dictionary<byte, ContextTag>>();
            // Position and Length are used, so the stream must be seekable.
            while (stream.Position < stream.Length)
            {
                // A length of 2 makes ReadSequence stop after tag 1, so each pass consumes exactly
                // one result.
                tagDictionaries.Add(TagParser.ReadSequence(stream, 2));
            }

            var readPropertyResults = tagDictionaries.Select(GetReadAccessResult).ToArray();

            return new ReadPropertyMultipleAck(readPropertyResults);
        }

        private ReadAccessResult GetReadAccessResult(Dictionary<byte, ContextTag> dictionary)
        {
            var result = new ReadAccessResult
            {
                ObjectIdentifier = dictionary[0].ToObjectIdentifier()
            };

            // The sub-tags are copied into a list so they can be consumed from the front.
            var tags = (dictionary[1] as ComplexTag).SubTags.ToList();

            //PropertyReferences

            var propReferences = new List<Dictionary<uint, Tag>>();
            // Tags that come before the first tag 2 go into this dictionary, which is never added
            // to the results, so they are dropped.
            var dict = new Dictionary<uint, Tag>();
            while (tags.Count != 0)
            {
                var tag = tags[0];
                // Each property id opens a new group; for example, tags 2,4,2,3,5 give the groups
                // {2,4} and {2,3,5}.
                if (tag.TagNumber == 2)
                {
                    dict = new Dictionary<uint, Tag>();
                    propReferences.Add(dict);
                }
                // A repeated tag number within one group overwrites the earlier tag.
                dict[tag.TagNumber] = tag;
                tags.Remove(tag);
            }

            result.Results = GetReadPropertyAccessResults(result.ObjectIdentifier.ObjectType, propReferences);

            return result;
        }

        private List<ReadPropertyAccessResult> GetReadPropertyAccessResults(ObjectTypeEnum objectType, List<Dictionary<uint, Tag>> propRefTags)
        {
            return propRefTags.Select(v => GetReadPropertyAccessResult(objectType, v)).ToList();
        }

        private ReadPropertyAccessResult GetReadPropertyAccessResult(ObjectTypeEnum objectType, Dictionary<uint, Tag> tagBases)
        {
            var result = new ReadPropertyAccessResult
            {
                PropertyId = tagBases[2].ToEnum<PropertyIdEnum>(),
            };

            if (tagBases.ContainsKey(3)) result.PropertyArrayIndex = tagBases[3].ToUInt32();
            // Tag 4 holds a value and tag 5 holds an error.
            if (tagBases.ContainsKey(4))
            {
                // An unsupported property keeps a null Value, and the raw tag is left unparsed.
                if(Support.SupportInformation.Instance.IsSupported(objectType, result.PropertyId)) {
                    var info = Support.SupportInformation.Instance.GetPropertyInfo(objectType, result.PropertyId);
                    result.Value = info == null ? null : ReadPropertyValue(tagBases[4] as ComplexTag, info, result.PropertyArrayIndex);
                }
            }
            if (tagBases.ContainsKey(5))
            {
                var subTags = (ComplexTag)tagBases[5];
                var tags = subTags.SubTags.ToArray();
                // The error's sub-tags are read by position: the first is the class and the second
                // is the code.
                result.AccessError = new Error(tags[0].ToEnum<Error.ClassEnum>(), tags[1].ToEnum<Error.CodeEnum>());
            }

            return result;
        }


        private Models.PropertyValue ReadPropertyValue(ComplexTag valueTag, Support.PropertyInfo propertyInfo, uint? propertyArrayIndex)
        {
            var supportInformation = Support.SupportInformation.Instance;
            var parser = supportInformation.GetPropertyParser(propertyInfo.ValueType);
            if (propertyInfo.IsArray)
            {
                if (propertyArrayIndex.HasValue)
                {
                    // An array index of 0 asks for the array's length; any other index gives one
                    // element.
                    return propertyArrayIndex.Value == 0 ? supportInformation.CountValueParser.Parse(valueTag) : parser.Parse(valueTag);
                }
                else
                {
                    return parser.ParseArray(valueTag);
                }
            }
            return parser.Parse(valueTag);
        }
    }
}
