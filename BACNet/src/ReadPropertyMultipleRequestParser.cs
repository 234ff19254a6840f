/*
 * Decodes a ReadPropertyMultiple request. Stream must be seekable: it is read to the end, two
 * context tags per entry. Tag 0 is the object identifier and tag 1 holds that object's list of
 * property references. The references are grouped by starting a new group at each tag 0 (property
 * id). Each group becomes a BacNetPropertyReference.
 */
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class ReadPropertyMultipleRequestParser : ServiceRequestParserBase
    {
        public override ConfirmedServiceRequest Parse(System.IO.Stream stream)
        {
            var tagDictionaries = new List<Dictionary<byte, ContextTag>>();
            while (stream.Position < stream.Length)
            {
                // A length of 2 makes ReadSequence stop after tag 1, so each pass reads one access
                // specification.
                tagDictionaries.Add(TagParser.ReadSequence(stream, 2));
            }

            return new ReadPropertyMultipleRequest(
                tagDictionaries.Select(GetReadAccessSpecification));
        }

        private ReadAccessSpecification GetReadAccessSpecification(Dictionary<byte, ContextTag> dictionary)
        {
            var result = new ReadAccessSpecification
            {
                ObjectIdentifier = dictionary[0].ToObjectIdentifier()
            };

            var tags = (dictionary[1] as ComplexTag).SubTags.ToList();
            
            //ListOfPropertyReferences

            var propReferences = new List<List<Tag>>();
            // Tags before the first tag 0 go into this list, which is never stored, so they are
            // dropped.
            var list = new List<Tag>();
            while (tags.Count != 0)
            {
                var tag = tags[0];
                // Inside the list, tag 0 is a property id and opens a new reference; for example,
                // tags 0,0,1 give [0] and [0,1].
                if (tag.TagNumber == 0)
                {
                    list = new List<Tag>();
                    propReferences.Add(list);
                }
                list.Add(tag);
                tags.Remove(tag);
            }

            result.ListOfPropertyReferences = GetPropertyReferences(propReferences);

            return result;
        }

        private List<BacNetPropertyReference> GetPropertyReferences(List<List<Tag>> propRefTags)
        {
            return propRefTags.Select(GetPropertyReference).ToList();
        }

        private BacNetPropertyReference GetPropertyReference(List<Tag> tagBases)
        {
            var result = new BacNetPropertyReference
            {
                PropertyIdentifier = tagBases[0].ToEnum<PropertyIdEnum>(),
            };

            // Only the count is checked, so any second tag in a group is read as the array index.
            if (tagBases.Count == 2) result.PropertyArrayIndex = tagBases[1].ToUInt32();

            return result;
        }
    }
}
