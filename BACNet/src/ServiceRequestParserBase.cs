/*
 * Fallback parser for confirmed requests: it keeps the rest of the stream as raw, undecoded bytes.
 * Subclasses override Parse.
 */
using System.IO;
using BACNet.Utils;

namespace BACNet
{
    public class ServiceRequestParserBase
    {
        public virtual ConfirmedServiceRequest Parse(Stream stream)
        {
            return new UnSpecifiedConfirmedServiceRequest(stream.ReadToEnd());
        }
    }
}
