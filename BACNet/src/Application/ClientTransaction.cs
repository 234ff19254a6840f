/*
 * Runs one confirmed request as a client state machine. SendAsync encodes and sends the request,
 * moves to AwaitConfirmation and starts a timer whose expiry calls TimeOut. Replies reach Respond,
 * which turns an acknowledgement, error, reject or abort into Confirm, Reject or Abort, sets Idle
 * and invokes Callback with a RequestAsyncResult wrapping this transaction. A segmented complex
 * acknowledgement moves to SegmentedConf, where each segment is stored by sequence number and
 * acknowledged until the last one, then the pieces are joined into one content. TimeOut resends
 * the same request until NumberOfRetries is used up or the token is cancelled, then reports an
 * abort.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Models;
using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class ClientTransaction
    {
        /// <summary>
        /// Idle before sending and after the outcome is reported; AwaitConfirmation while a reply
        /// is pending and the timer may retry; SegmentedConf while segments of a complex
        /// acknowledgement are being collected.
        /// </summary>
        public enum StateEnum
        {
              Idle
            , SegmentedRequest
            , AwaitConfirmation
            , SegmentedConf
        }

        public TransactionId                Id          { get; }
        public StateEnum                    State       { get; private set; }
        private INetwork                    Network     { get; }
        public AsyncCallback                Callback    { get; }
        /// <summary>
        /// Number of resends done so far; Error, Reject and Abort replies raise it above
        /// NumberOfRetries.
        /// </summary>
        public int                          RetryCount  = 0;
        public int                          NumberOfRetries = 3;
        /// <summary>
        /// Wait per attempt before TimeOut runs; ClientUser overwrites this default with its own
        /// TimeOut.
        /// </summary>
        public TimeSpan                     TOut { get; set; } = TimeSpan.FromSeconds(2);
        private CancellationToken           _cancellationToken;
        public ClientTransaction()
        {
        }

        public ClientTransaction(TransactionId transactionId, AsyncCallback callback, INetwork network, CancellationToken cancellationToken)
        {
            Id = transactionId;
            Callback = callback;
            Network = network;
            _cancellationToken = cancellationToken;
        }


        /// <summary>
        /// Segment contents keyed by sequence number, joined in key order 0, 1, 2 and so on once
        /// the last segment arrives.
        /// </summary>
        private readonly Dictionary<byte, byte[]> Segments = new Dictionary<byte, byte[]>();

        public ConfServConfirm  Confirm { get; set; }
        public AbortIndication  Abort   { get; set; }
        public RejectIndication Reject  { get; set; }

        /// <summary>
        /// Synchronized with TimeOut, so a reply and the timer never handle the state at once.
        /// </summary>
        [MethodImpl(MethodImplOptions.Synchronized)]
        public void Respond(TrackedPdu response, NDataUnitIndication nDataUnitIndication)
        {
            // Outside AwaitConfirmation and SegmentedConf nothing happens, so a reply arriving
            // after completion is dropped.
            if (State == StateEnum.AwaitConfirmation)
            {
                switch (response.PduType)
                {
                    case PduTypeEnum.SimpleAck:
                        var simpleAck   = (SimpleAck)response;
                        // A simple acknowledgement carries no data, so Confirm holds only the
                        // service choice.
                        Confirm         = new ConfServConfirm(nDataUnitIndication, simpleAck.ServiceChoice);
                        break;

                    case PduTypeEnum.ComplexAck:
                        var complexAck = (ComplexAck)response;
                        if (complexAck.SegmentedMessage)
                        {
                            if (complexAck.MoreFollows)
                            {
                                var firstSegment = complexAck.ServiceAck as UnSpecifiedConfirmedServiceAck;
                                // Without raw content the segment is dropped and the state stays
                                // AwaitConfirmation, so the timer may still resend the request.
                                if (firstSegment?.Content == null)
                                    return;

                                Segments[complexAck.SequenceNumber] = firstSegment.Content;

                                // Confirm keeps the first segment's ack object; its Content is
                                // replaced with the joined bytes once all segments are in.
                                Confirm = new ConfServConfirm(nDataUnitIndication, complexAck.ServiceChoice, complexAck.ServiceAck);

                                SendSegmentACK(nDataUnitIndication, complexAck);

                                // No callback yet: completion waits for the segment without
                                // MoreFollows, handled in SegmentedConf.
                                State = StateEnum.SegmentedConf;
                                return;
                            }
                        }
                        else
                        {
                            Confirm = new ConfServConfirm(nDataUnitIndication, complexAck.ServiceChoice, complexAck.ServiceAck);
                        }
                        break;

                    case PduTypeEnum.Error:
                        var error     = (ErrorPdu)response;
                        // Pushing RetryCount past NumberOfRetries marks the retries as spent,
                        // since an error is a final answer.
                        RetryCount    = NumberOfRetries + 1;
                        // The error travels inside Confirm, so the caller sees a completed request
                        // and must check Confirm.Error.
                        Confirm = new ConfServConfirm(nDataUnitIndication, error.ServiceChoice, error.Error);
                        break;

                    case PduTypeEnum.Reject:
                        var reject    = (RejectPdu)response;
                        RetryCount    = NumberOfRetries + 1;
                        Reject          = new RejectIndication(nDataUnitIndication, reject.RejectReason);
                        break;

                    case PduTypeEnum.Abort:
                        var abortPdu    = (APDUs.AbortPdu)response;
                        RetryCount    = NumberOfRetries + 1;
                        Abort           = new AbortIndication(nDataUnitIndication, abortPdu.Reason);
                        break;

                    case PduTypeEnum.SegmentAck:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Every case that reaches here ends the transaction and notifies the callback.
                State = StateEnum.Idle;
                Callback?.Invoke(new RequestAsyncResult(this));
            }
            else if (State == StateEnum.SegmentedConf)
            {
                switch (response.PduType)
                {
                    case PduTypeEnum.ComplexAck:

                        var complexAck = (ComplexAck)response;

                        // Non-segmented complex acks and all other PDU types are ignored while
                        // collecting segments.
                        if (complexAck.SegmentedMessage)
                        {
                            var segment = complexAck.ServiceAck as UnSpecifiedConfirmedServiceAck;
                            if (segment?.Content == null)
                                return;

                            // A repeated sequence number overwrites the earlier copy, so
                            // Segments.Count counts distinct segments.
                            Segments[complexAck.SequenceNumber] = segment.Content;

                            // Each stored segment is acknowledged before MoreFollows is checked,
                            // the last one included.
                            SendSegmentACK(nDataUnitIndication, complexAck);

                            if (complexAck.MoreFollows)
                                return;

                            if (Segments.Count>0)
                            {
                                var allSegmentsAvailable = true;

                                // Checks that keys 0 to Count-1 all exist. Example: segments 0, 1
                                // and 2 give Count 3 with every key present; segments 0 and 2 give
                                // Count 2 with key 1 missing.
                                for (int i=0; i<Segments.Count;i++)
                                {
                                    if (!Segments.ContainsKey((byte)i))
                                    {
                                        allSegmentsAvailable=false;
                                    }
                                }


                                if (allSegmentsAvailable)
                                {
                                    var combinedSegment = new List<byte>();

                                    // Example: contents [1,2], [3] and [4] are joined as
                                    // [1,2,3,4].
                                    for (int i = 0; i < Segments.Count; i++) combinedSegment.AddRange(Segments[(byte)i]);

                                    var combinedAck = Confirm?.ServiceAck as UnSpecifiedConfirmedServiceAck;
                                    // If Confirm holds no such ack, the joined bytes are discarded
                                    // and the state stays SegmentedConf.
                                    if (combinedAck == null)
                                        return;

                                    combinedAck.Content = combinedSegment.ToArray();

                                    State = StateEnum.Idle;

                                    Callback?.Invoke(new RequestAsyncResult(this));
                                }
                                else
                                {
                                    // A gap in sequence numbers throws out of Respond and leaves
                                    // the state SegmentedConf.
                                    throw new TimeoutException();
                                }
                            }
                        }
                        break;
                }
            }
        }


        /// <summary>
        /// Sends a positive segment acknowledgement for the received sequence number and invoke id
        /// back to the segment's source, with window size 1, no reply expected and the same network
        /// priority.
        /// </summary>
        private void SendSegmentACK(NDataUnitIndication nDataUnitIndication, ComplexAck complexAck)
        {
            var segmentAck = new SegmentAck();
            segmentAck.NegativeAck = false;
            segmentAck.SequenceNumber = complexAck.SequenceNumber;
            segmentAck.InvokeId = complexAck.InvokeId;
            segmentAck.ActualWindowSize = 1;

            var nDataUnitRequest = new NDataUnitRequest
            {
                DestinationAddress = nDataUnitIndication.SourceAddress,
                Data = segmentAck.GetBytes().ToArray(),
                DataExpectingReply = false,
                NetworkPriority = nDataUnitIndication.NetworkPriority
            };
            Network.Send(nDataUnitRequest);
        }

        /// <summary>
        /// Blocks only until the request is sent and the timer scheduled; the outcome arrives later
        /// through Callback.
        /// </summary>
        public void Send(ConfServRequest request)
        {
            var task = SendAsync(request);
            task.Wait();
        }

        public async Task SendAsync(ConfServRequest request)
        {
            // Kept so TimeOut can rebuild and resend the same request.
            CurrentRequest = request;
            var apdu  = GetRequestPdu(request);

            var nDataUnitRequest = new NDataUnitRequest
            {
                DestinationAddress = request.Da,
                Data = apdu.GetBytes().ToArray(),
                DataExpectingReply = true,
                NetworkPriority = request.Np
            };
            // Set before the send, so a reply that arrives while the send completes is not
            // ignored in Idle.
            State = StateEnum.AwaitConfirmation;
            await Network.SendAsync(nDataUnitRequest, _cancellationToken);

            // Not awaited; when the delay ends, TimeOut runs. If the token is cancelled, the
            // delay ends at once and TimeOut reports the cancel.
            Task.Delay(TOut, _cancellationToken).ContinueWith(delay => TimeOut());
        }

        public ConfServRequest CurrentRequest { get; set; }

        [MethodImpl(MethodImplOptions.Synchronized)]
        public void TimeOut()
        {
            // Once a reply has moved the state to Idle or SegmentedConf, a pending timer does
            // nothing.
            if (State != StateEnum.AwaitConfirmation)
                return;

            // Cancellation is checked before the retry count, so a cancelled token reports
            // AbortReason.Other rather than a timeout.
            if (_cancellationToken.IsCancellationRequested)
            {
                Abort = new AbortIndication {Reason = AbortReason.Other};
                State = StateEnum.Idle;
                Callback?.Invoke(new RequestAsyncResult(this));
                return;
            }

            // With NumberOfRetries 3: the first timeout finds RetryCount 0 and resends, raising it
            // to 1. After resends at 1, 2 and 3, the fourth timeout finds 3 and aborts. That makes
            // four transmissions, and with TOut of 2 seconds the abort comes about 8 seconds after
            // the first send.
            if (RetryCount>=NumberOfRetries)
            {
                Abort = new AbortIndication { Reason = AbortReason.TsmTimeout };
                State = StateEnum.Idle;
                Callback?.Invoke(new RequestAsyncResult(this));
                return;
            }

            RetryCount++;

            // Rebuilt with the same invoke id, so a reply to any copy of the request matches this
            // transaction.
            var apdu = GetRequestPdu(CurrentRequest);
            var nDataUnitRequest = new NDataUnitRequest
            {
                DestinationAddress = CurrentRequest.Da,
                Data = apdu.GetBytes().ToArray(),
                DataExpectingReply = true,
                NetworkPriority = CurrentRequest.Np
            };
            Network.SendAsync(nDataUnitRequest, _cancellationToken);
            State = StateEnum.AwaitConfirmation;
            // Each resend starts a fresh delay, which chains the next TimeOut.
            Task.Delay(TOut, _cancellationToken).ContinueWith(delay => TimeOut());
        }

        /// <summary>
        /// Requests are always sent unsegmented but accept a segmented reply, with a maximum APDU
        /// length of 1024 and no stated segment limit.
        /// </summary>
        private ConfirmedRequestPdu GetRequestPdu(ConfServRequest request)
        {
            var apdu = new ConfirmedRequestPdu
            {
                InvokeId = Id.InvokeId,
                ServiceChoice = request.ServiceChoice,
                ServiceRequest = request.Request,
                MaxApduLengthAccepted = MaxApduLengthAccepted.UpTo1024,
                SegmentedMessage = false,
                SegmentedResponseAccepted = true,
                MaxSegmentsAccepted = MaxSegmentsAccepted.Unspecified
            };
            return apdu;
        }
    }
}
