/*
 * Base of the service primitives, holding destination, source and network priority; the indication
 * constructor copies these from a received network unit, and neither constructor sets Sec.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class AbstractServicePrimitive
    {
        public AbstractServicePrimitive()
        {
        }
        
        public AbstractServicePrimitive(NDataUnitIndication nIndication)
        {
            this.Da = nIndication.DestinationAddress;
            this.Sa = nIndication.SourceAddress;
            this.Np = nIndication.NetworkPriority;
        }

        public NlAddress Da { get; set; }
        public NlAddress Sa { get; set; }
        public PriorityEnum Np { get; set; }

        public object Sec { get; set; }
    }
}
