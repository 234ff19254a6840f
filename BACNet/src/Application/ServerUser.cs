/*
 * Server side of the application layer. Confirmed requests are routed to a ServerTransaction keyed
 * by the sender's address and invoke id. The transaction is created on first sight and removed
 * when it raises Terminated, and its ConfirmedServiceIndication is re-raised from this class.
 * Unconfirmed requests become an UnconfServIndication raised at once, with no transaction.
 * Responses are sent through the transaction that matches their TransactionId.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using BACNet.APDUs;
using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ServerUser : IServerUser
    {
        public readonly ConcurrentDictionary<TransactionId, ServerTransaction> Transactions = new ConcurrentDictionary<TransactionId, ServerTransaction>();

        public ServerUser(ILogger logger, INetwork network)
        {
            this.Logger = logger;
            this.Network = network;
        }

        public ILogger Logger { get; }
        INetwork Network { get; }

        public void ConfirmedRequestPduAccepted(NDataUnitIndication nDataUnitIndication, Pdu apdu)
        {
            var confirmedRequestPdu = (ConfirmedRequestPdu)apdu;
            Logger?.Write(Properties.Resources.ServiceRequestAcceptedMessageFormat, confirmedRequestPdu.ServiceChoice);

            var transactionId = new TransactionId(nDataUnitIndication.SourceAddress, confirmedRequestPdu.InvokeId);
            ServerTransaction serverTransaction;
            // A repeated request with the same sender and invoke id reuses the existing
            // transaction instead of making a new one.
            if (!Transactions.TryGetValue(transactionId, out serverTransaction))
            {
                serverTransaction = new ServerTransaction(transactionId, Network);
                // Handlers are attached before the first Request call below, which is where the
                // transaction receives the PDU.
                serverTransaction.ConfirmedServiceIndication += (s, e) => OnConfirmedServiceIndication(e);
                serverTransaction.Terminated += (sender, args) => Release((ServerTransaction)sender);

                Transactions[serverTransaction.Id] = serverTransaction;
                Logger?.Write(Properties.Resources.TransactionCreatedMessageFormat, transactionId);
            }
            else Logger?.Write(Properties.Resources.SubmittedForProcessToTransactionMessageFormat, transactionId);

            // Submit for further processing
            serverTransaction.Request(confirmedRequestPdu, nDataUnitIndication);
        }

        public void Release(ServerTransaction transaction)
        {
            ServerTransaction serverTransaction;
            // TryRemove leaves the dictionary unchanged if the id is already gone.
            Transactions.TryRemove(transaction.Id, out serverTransaction);
        }

        public void UnconfirmedRequestPduAccepted(NDataUnitIndication nDataUnitIndication, Pdu apdu)
        {
            var unconfRequestPdu = (UnconfirmedRequestPdu)apdu;
            var unconfRequest    = new UnconfServIndication(nDataUnitIndication, unconfRequestPdu);
            Logger?.Write(Properties.Resources.ApplicationUnconfServiceRequestReceivedMessageFormat, unconfRequest.ServiceChoice);

            OnUnconfirmedServiceIndication(unconfRequest);
        }

        public event EventHandler<UnconfServIndication> UnconfirmedServiceIndication;
        public event EventHandler<ConfServIndication>   ConfirmedServiceIndication;

        /// <summary>
        /// Blocks until the response is sent; Wait wraps any failure in an AggregateException.
        /// </summary>
        public void Send(ConfServResponse response)
        {
            var task = SendAsync(response, CancellationToken.None);
            task.Wait();
        }

        public async Task SendAsync(ConfServResponse response, CancellationToken ct)
        {
            // The indexer throws KeyNotFoundException if no transaction with this id is held, such
            // as after it was released.
            await Transactions[response.TransactionId].RespondAsync(response, ct);
        }

        protected virtual void OnUnconfirmedServiceIndication(UnconfServIndication e)
        {
            UnconfirmedServiceIndication?.Invoke(this, e);
        }

        protected virtual void OnConfirmedServiceIndication(ConfServIndication e)
        {
            ConfirmedServiceIndication?.Invoke(this, e);
        }
    }
}
