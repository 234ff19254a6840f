/*
 * Runs the server side of one confirmed-service transaction: Request moves an unsegmented request
 * from Idle to AwaitResponse and raises ConfirmedServiceIndication stamped with this Id. A later
 * Respond or RespondAsync turns the service result into a reply PDU with the same invoke id and
 * sends it through Network. Terminated is raised when a segmented request is refused and when a
 * respond call finishes, whether or not a reply was sent.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Network;
using BACNet.Properties;

namespace BACNet.Application
{
    public class ServerTransaction
    {
        /// <summary>
        /// Only Idle and AwaitResponse are ever entered here; requests arriving in any other state
        /// are ignored.
        /// </summary>
        public enum StateEnum { Idle, AwaitResponse, SegmentedRequest, SegmentedResponse }

        public TransactionId Id { get; set; }
        public StateEnum State { get; private set; }
        public IServerUser Server { get; private set; }
        public INetwork Network { get; set; }

        public ServerTransaction() { }

        public ServerTransaction(TransactionId id, INetwork network)
        {
            Id = id;
            Network = network;
        }

        public event EventHandler<ConfServIndication> ConfirmedServiceIndication;

        protected virtual void OnConfirmedServiceIndication(ConfServIndication e)
        {
            ConfirmedServiceIndication?.Invoke(this, e);
        }

        internal void Request(ConfirmedRequestPdu confirmedRequestPdu, NDataUnitIndication nDataUnitIndication)
        {
            switch (State)
            {
                case StateEnum.Idle:
                    // A segmented request raises Terminated; State stays Idle and no indication is
                    // raised.
                    if (confirmedRequestPdu.SegmentedMessage)
                    {
                        //Segmentation of messages is not yet supported
                        OnTerminated();
                        break;
                    }
                    // The state changes before the event fires, so a handler that responds inside
                    // the event already finds AwaitResponse.
                    State = StateEnum.AwaitResponse;
                    var e = new ConfServIndication(nDataUnitIndication, confirmedRequestPdu)
                    {
                        TransactionId = Id
                    };
                    OnConfirmedServiceIndication(e);
                    break;
                case StateEnum.AwaitResponse:
                    break;
                case StateEnum.SegmentedRequest:
                    break;
                case StateEnum.SegmentedResponse:
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public event EventHandler Terminated;

        protected virtual void OnTerminated()
        {
            Terminated?.Invoke(this, EventArgs.Empty);
        }

        public void Respond(ConfServResponse response)
        {
            // Blocks until the send completes; a send failure surfaces wrapped in an
            // AggregateException from Wait.
            var task = RespondAsync(response, CancellationToken.None);
            task.Wait();
        }

        public async Task RespondAsync(ConfServResponse response, CancellationToken ct)
        {
            // Outside AwaitResponse nothing is sent, but Terminated is still raised below.
            if (State == StateEnum.AwaitResponse)
            {
                var apdu = GetAnswerPdu(response);
                var nResponse = new NDataUnitRequest()
                {
                    DestinationAddress = response.Da,
                    Data = apdu.GetBytes().ToArray(),
                    DataExpectingReply = false,
                    NetworkPriority = response.Np
                };
                // Reset before sending, so a second respond call skips straight to Terminated
                // instead of sending twice.
                State = StateEnum.Idle;
                // On failure Terminated is raised and the exception rethrown, so the final
                // OnTerminated is not reached.
                try { await Network.SendAsync(nResponse, ct); }
                catch { OnTerminated(); throw; }
            }
            OnTerminated();
        }

        public Pdu GetAnswerPdu(ConfServResponse response)
        {
            var pdu = GetResponsePdu(response.ServiceResponse);
            pdu.InvokeId = Id.InvokeId;
            var tPdu = pdu as ServiceTrackedPdu;
            if (tPdu != null) tPdu.ServiceChoice = response.ServiceChoice;
            return pdu;
        }

        private static TrackedPdu GetResponsePdu(ServiceResponse serviceResponse)
        {
            // Checks run in this order, so a response flagged both rejected and error becomes a
            // RejectPdu.
            if (serviceResponse.IsRejected)
                return new RejectPdu { RejectReason = serviceResponse.RejectReason.Value };
            if (serviceResponse.IsError)
                return new ErrorPdu { Error = serviceResponse.Error };
            if (serviceResponse.IsSuccess)
            {
                if (serviceResponse.IsSimple)
                    return new SimpleAck();
                return new ComplexAck { ServiceAck = serviceResponse.ServiceAck };
            }
            // Reached when none of the rejected, error or success flags is set.
            throw new ArgumentException(Resources.ApplicationResponseNotCompletedExceptionMessage);
        }
    }
}
