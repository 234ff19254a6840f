/*
 * Thrown by the value parsers when a tag's count or type is not what they expect.
 */
using System;

namespace BACNet
{
    internal class ParsingException : ApplicationException
    {
        public ParsingException(string message)
            : base(message)
        {
        }
    }
}
