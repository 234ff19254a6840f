/*
 * Describes a data-link request (destination, payload, priority, reply expected) and an indication
 * that adds a source; each address turns itself into bytes through GetBytes.
 */
using System.Collections.Generic;

namespace BACNet
{
    public abstract class DataLinkDataUnitRequest
    {
        public virtual MacAddressBase Destination { get; set; }

        public virtual List<byte> Data { get; set; }

        public virtual byte Priority { get; set; }

        public virtual bool ResponseExpected { get; set; }
    }

    public class DataLinkDataUnitIndication : DataLinkDataUnitRequest
    {
        public MacAddressBase Source { get; set; }
    }

    public abstract class MacAddressBase
    {
        public abstract byte[] GetBytes();
    }
}
