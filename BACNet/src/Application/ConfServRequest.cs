/*
 * Confirmed request for ClientTransaction, which encodes ServiceChoice and Request and sends them
 * to Da at priority Np.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class ConfServRequest : AbstractServicePrimitive
    {
        public ConfirmedServiceChoiceEnum ServiceChoice { get; set; }
        public ConfirmedServiceRequest Request { get; set; }
    }
}
