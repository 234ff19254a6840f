/*
 * Carries an unconfirmed service request as raw bytes that are not interpreted. It reports itself
 * as unspecified and encodes to exactly the stored content, without adding the base class bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class UnSpecifiedUnconfirmedServiceRequest : UnConfirmedServiceRequest
    {
        public override bool Specified => false;

        public Byte[] Content { get; }

        public UnSpecifiedUnconfirmedServiceRequest(byte[] content)
        {
            Content = content;
        }

        public override List<byte> GetBytes()
        {
            return Content.ToList();
        }
    }
}
