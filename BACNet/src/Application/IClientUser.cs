/*
 * Sends unconfirmed requests either blocking or as a cancellable task, awaits a confirm for a
 * confirmed request, and responds to a transaction with a tracked PDU.
 */
using BACNet.Network;
using System.Threading.Tasks;

namespace BACNet.Application
{
    public interface IClientUser
    {
        void Send(UnconfServRequest request);
        void Respond(TransactionId transactionId, TrackedPdu complexAckPdu, NDataUnitIndication nDataUnitIndication);
        Task SendAsync(UnconfServRequest request, System.Threading.CancellationToken ct);
        Task<ConfServConfirm> RequestAsync(ConfServRequest request, System.Threading.CancellationToken ct);
    }

}
