/*
 * Parses an Error PDU: after a header byte that must equal 80, it reads the invoke id and the
 * service choice. It then reads two application tags and converts them to error class and error
 * code.
 */
using System;
using System.IO;

namespace BACNet
{
    public class ErrorParser : IPduParser
    {
        public Pdu Parse(byte header, Stream stream, bool deepParse = false)
        {
            if (header != 80) {
                throw new ArgumentException("byte of header does not meet expectations", nameof(header));
            }

            var result = new ErrorPdu
                             {
                                 InvokeId = (byte)stream.ReadByte(),
                                 ServiceChoice = (ConfirmedServiceChoiceEnum) stream.ReadByte(),
                                 Error = ParseError(stream)
                             };
            return result;
        }

        private ErrorBase ParseError(Stream stream)
        {
            // The error body is exactly two tags, class then code, in that order.
            var tags = TagParser.ReadAppSequence(stream, 2);
            var error = new Error {Class = tags[0].ToEnum<Error.ClassEnum>(), Code = tags[1].ToEnum<Error.CodeEnum>()};

            return error;
        }
    }
}
