/*
 * Takes confirmed and unconfirmed request PDUs with their network indication, raises a separate
 * indication event for each kind, and sends responses either blocking or as a cancellable task.
 */
using BACNet.Network;
using System;
using System.Threading.Tasks;

namespace BACNet.Application
{
    public interface IServerUser
    {
        void ConfirmedRequestPduAccepted(NDataUnitIndication nDataUnitIndication,Pdu apdu);
        void UnconfirmedRequestPduAccepted(NDataUnitIndication nDataUnitIndication, Pdu apdu);
        event EventHandler<UnconfServIndication> UnconfirmedServiceIndication;
        event EventHandler<ConfServIndication> ConfirmedServiceIndication;
          void Send(ConfServResponse response);
          Task SendAsync(ConfServResponse response, System.Threading.CancellationToken cancellationToken);
    }
}
