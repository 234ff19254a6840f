/*
 * Fallback parser for confirmed-service acks: it keeps all the remaining stream bytes undecoded in
 * an UnSpecifiedConfirmedServiceAck. Subclasses override Parse to decode particular services.
 */
using System.IO;
using BACNet.Utils;

namespace BACNet
{
    public class ServiceAckParserBase 
    {
        /// <summary>
        ///     Performs the parse operation
        /// </summary>
        public virtual ConfirmedServiceAck Parse(Stream stream)
        {
            return new UnSpecifiedConfirmedServiceAck(stream.ReadToEnd());
        }
    }
}
