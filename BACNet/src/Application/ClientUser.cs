/*
 * Client side of the application layer. It sends unconfirmed requests directly and runs each
 * confirmed request through a ClientTransaction, stored in Transactions under its destination
 * address and invoke id. Layer passes replies to Respond, which finds the transaction by the same
 * key. The transaction's callback removes it and completes the task returned by RequestAsync.
 */
#region

using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class AppBacNetRequest
    {
        public NlAddress DestinationAddress { get; set; }
        public PriorityEnum NetworkPriority { get; set; }
        public bool ExpectedReply { get; set; }
        public byte[] Data { get; set; }
    }

    public class ClientUser : IClientUser
    {
        public INetwork Network { get; }
        public ILogger Logger { get; set; }
        public PduParser ApduParser { get; }
        private int _nextInvokeId;

        /// <summary>
        /// Written from the calling thread and from network and timer callbacks, so it is a
        /// concurrent dictionary.
        /// </summary>
        public ConcurrentDictionary<TransactionId, ClientTransaction> Transactions { get; } = new ConcurrentDictionary<TransactionId, ClientTransaction>();

        public TimeSpan TimeOut { get; set; } = TimeSpan.FromSeconds(2);

        public ClientUser(INetwork network)
        {
            Network = network;
            ApduParser = PduParser.GetDefault();
        }

        public void Send(UnconfServRequest request)
        {
            var task = SendAsync(request, CancellationToken.None);
            task.Wait();
        }

        /// <summary>
        /// Unconfirmed requests are sent once, with no transaction, timer or reply.
        /// </summary>
        public async Task SendAsync(UnconfServRequest request, CancellationToken cancellationToken)
        {
            var unconfirmedRequestPdu = new UnconfirmedRequestPdu
            {
                ServiceChoice = request.ServiceChoice,
                ServiceRequest = request.Request
            };
            var nRequest = new NDataUnitRequest
            {
                DestinationAddress = request.Da,
                Data = unconfirmedRequestPdu.GetBytes().ToArray(),
                DataExpectingReply = false,
                NetworkPriority = request.Np
            };

            await Network.SendAsync(nRequest, cancellationToken);
        }

        public async Task<ConfServConfirm> RequestAsync(ConfServRequest request, CancellationToken ct)
        {
            // The key pairs the destination address with a fresh invoke id. Layer builds the reply
            // key from the reply's source address, so the two must compare equal for the reply to
            // match.
            var trId = new TransactionId(request.Da, NextInvokeId);
            var tcs = new TaskCompletionSource<ConfServConfirm>();


            AsyncCallback callback = ar =>
            {
                // Prevent trigerring this calback twice
                if (tcs.Task.IsCompleted) return;

                var asyncResult = (RequestAsyncResult)ar;
                var clientTransaction = (ClientTransaction)asyncResult.AsyncState;

                // Release ClientTransaction
                Transactions.TryRemove(clientTransaction.Id, out _);

                // Confirm is checked first, so an Error reply, which ClientTransaction stores in
                // Confirm, completes the task normally rather than throwing.
                if (clientTransaction.Confirm != null)
                {
                    tcs.SetResult(clientTransaction.Confirm);
                    return;
                }

                if (clientTransaction.Reject != null)
                {
                    tcs.SetException(new ApplicationException(string.Format(Properties.Resources.ApplicationRequestRejectedExceptionMessageFormat, clientTransaction.Reject.RejectReason)));
                    return;
                }

                if (clientTransaction.Abort != null)
                {
                    tcs.SetException(new ApplicationException(string.Format(Properties.Resources.ApplicationRequestAbortedExceptionMessageFormat, clientTransaction.Abort.Reason)));
                    return;
                }

                // Reached only when the transaction finished with no outcome set.
                tcs.SetException(new ApplicationException(Properties.Resources.ApplicationUnknownErrorExceptionMessage));
            };
            var transaction = new ClientTransaction(trId, callback, Network, ct) { TOut = TimeOut };
            // Stored before sending, so a reply arriving during the send is found by Respond.
            Transactions[trId] = transaction;
            // Awaits only the send; the reply or the timeout completes tcs later.
            await transaction.SendAsync(request);

            var result = await tcs.Task;

            return result;
        }

        public void Respond(TransactionId transactionId, TrackedPdu trackedPdu, NDataUnitIndication nDataUnitIndication)
        {
            ClientTransaction transaction;
            // Replies with no matching transaction, such as late ones after removal, are dropped.
            if (!Transactions.TryGetValue(transactionId, out transaction)) return;
            transaction.Respond(trackedPdu, nDataUnitIndication);
        }

        /// <summary>
        /// Example: when _nextInvokeId is 255 the call returns 255; the next call gets 257 from
        /// Increment, and 256 cast to byte is 0.
        /// </summary>
        public byte NextInvokeId
        {
            // Atomic post-increment: returns the current value, then advances it with byte
            // wrap-around.
            get { return (byte)(Interlocked.Increment(ref _nextInvokeId) - 1); }
        }
    }
}
