/*
 * Carries a confirmed service request as raw bytes that are not interpreted. It reports itself as
 * unspecified and encodes to exactly the stored content, which must not be null.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BACNet
{
    public class UnSpecifiedConfirmedServiceRequest : ConfirmedServiceRequest
    {
        public override bool Specified => false;

        public Byte[] Content { get; }

        public UnSpecifiedConfirmedServiceRequest(byte[] content)
        {
            Content = content;
        }

        public override List<byte> GetBytes()
        {
            return Content.ToList();
        }
    }
}
