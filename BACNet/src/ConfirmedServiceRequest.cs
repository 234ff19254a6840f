/*
 * Base for confirmed service requests: subclasses supply the encoding, and Specified defaults to
 * true.
 */
using System.Collections.Generic;

namespace BACNet
{
    public abstract class ConfirmedServiceRequest
    {
        public abstract List<byte> GetBytes();

        public virtual bool Specified => true;
    }
}
