/*
 * Holds the bytes of a confirmed-service ack that no specific parser decoded. Specified is false,
 * and GetBytes returns the stored bytes unchanged.
 */
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class UnSpecifiedConfirmedServiceAck : ConfirmedServiceAck
    {
        public override bool Specified
        {
            get { return false; }
        }

        public byte[] Content { get; set; }

        public UnSpecifiedConfirmedServiceAck(byte[] content)
        {
            Content = content;
        }




        public override List<byte> GetBytes()
        {
            // ToList makes a new list, so changing it does not change Content; a null Content
            // throws.
            return Content.ToList();
        }
    }
}
