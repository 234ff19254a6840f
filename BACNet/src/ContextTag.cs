using System.Collections.Generic;

// ReSharper disable InconsistentNaming

namespace BACNet
{
    /// <summary>
    /// Context tag: bit 3 marks it as context-specific.
    /// </summary>
    public class ContextTag : Tag
    {
        public override bool IsClass => true;

        public override List<byte> GetBytes()
        {
            var header = (byte) (System.Math.Min((int) TagNumber, 15) << 4);
            header |= 1 << 3; //class
            header |= (byte) (ValLenType & 7);

            var bytes = new List<byte> {header};

            // Tag number 15 or higher puts the full number in a following byte; the header nibble
            // then holds 15.
            if (TagNumber >= 15) //extended tag
                bytes.Add(TagNumber);

            bytes.AddRange(GetAdditionalLength());

            if (Content != null)
                bytes.AddRange(Content);

            return bytes;
        }
    }
}
