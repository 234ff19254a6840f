/*
 * Base for confirmed service acks; by default it encodes to no bytes and reports itself as
 * specified.
 */
using System.Collections.Generic;

namespace BACNet
{
    public abstract class ConfirmedServiceAck
    {
        public virtual List<byte> GetBytes()
        {
            return new List<byte>();
        }

        public virtual bool Specified { get; } = true;
    }
}
