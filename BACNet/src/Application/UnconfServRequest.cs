/*
 * Unconfirmed request to send; ClientUser.SendAsync encodes ServiceChoice and Request and sends
 * them to Da at priority Np.
 */
using BACNet.Network;

namespace BACNet.Application
{
    public class UnconfServRequest
    {
        public NlAddress Da { get; set; }
        public PriorityEnum Np { get; set; }
        public object Sec { get; set; }

        public UnConfirmedServiceRequest Request { get; set; }
        public UnconfirmedServiceChoiceEnum ServiceChoice { get; set; }
    }
}
