/*
 * Successful outcome of a confirmed request as built by ClientTransaction: either an
 * acknowledgement with optional ServiceAck data, or an error reply.
 */
#region

using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ConfServConfirm : AbstractServicePrimitive
    {
        public ConfServConfirm(     NDataUnitIndication         nDataUnitIndication
        ,                           ConfirmedServiceChoiceEnum  serviceChoice
        ,                           ConfirmedServiceAck         serviceAck = null) : base(nDataUnitIndication)
        {
            this.Success        = true;
            this.ServiceChoice  = serviceChoice;
            this.ServiceAck     = serviceAck;
        }

        /// <summary>
        /// Success is also true here, so callers tell an error reply apart by a non-null Error
        /// rather than by Success.
        /// </summary>
        public ConfServConfirm(NDataUnitIndication nDataUnitIndication, ConfirmedServiceChoiceEnum serviceChoice, ErrorBase error) : base(nDataUnitIndication)
        {
            this.Success        = true;
            this.ServiceChoice  = serviceChoice;
            this.Error          = error;
        }

        public bool                         Success         { get; set; }
        public ConfirmedServiceChoiceEnum   ServiceChoice   { get; set; }
        public ConfirmedServiceAck          ServiceAck      { get; set; }
        public ErrorBase                    Error           { get; set; }
    }
}
