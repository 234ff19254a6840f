/*
 * Builds a PDU from a header byte plus a stream; deepParse is false when omitted.
 */
using System;
using System.IO;

namespace BACNet
{
    public interface IPduParser
    {
        Pdu Parse(Byte header,Stream stream , bool deepParse=false);
    }
}
