/*
 * Hands a ClientTransaction to its callback as an IAsyncResult, with AsyncState returning the
 * transaction itself.
 */
#region

using System;
using System.Threading;

#endregion

namespace BACNet.Application
{
    public class RequestAsyncResult : IAsyncResult
    {
        private ClientTransaction _transaction;

        public RequestAsyncResult(ClientTransaction transaction)
        {
            _transaction = transaction;
        }

        // IAsyncResult Members
        public bool IsCompleted => _transaction.State == ClientTransaction.StateEnum.Idle;

        /// <summary>
        /// Never assigned here, so AsyncWaitHandle reads null and CompletedSynchronously reads
        /// false.
        /// </summary>
        public WaitHandle AsyncWaitHandle { get; }

        public object AsyncState => _transaction;

        public bool CompletedSynchronously { get; }
    }
}
