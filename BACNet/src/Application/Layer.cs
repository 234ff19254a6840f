/*
 * Entry point for data from the network. Each indication is parsed into an APDU and routed by PDU
 * type. Requests go to the server user, and replies go to the client user, keyed by the sender's
 * address and the invoke id. Both users are created lazily on first property access and share this
 * layer's network and logger.
 */
#region

using System;
using System.IO;
using BACNet.Network;

#endregion

namespace BACNet.Application
{
    public class Layer : ILayer
    {
        private IClientUser _clientUser;
        private IServerUser _serverUser;

        public INetwork Network { get; set; }

        public Layer(INetwork network, ILogger logger = null)
        {
            Network                 = network;
            Network.Indication      += NetworkOnIndication;
            ApduParser              = PduParser.GetDefault();
            Logger                  = logger;
        }

        public PduParser ApduParser { get; set; }

        public IClientUser ClientUser => _clientUser ?? (_clientUser = new ClientUser(Network) { Logger = Logger });

        public IServerUser ServerUser => _serverUser ?? (_serverUser = new ServerUser(Logger, Network));

        public ILogger Logger { get; }

        // Handle incoming NL messages
        private void NetworkOnIndication(object sender, NDataUnitIndication nDataUnitIndication)
        {
            var apdu = ApduParser.Parse(new MemoryStream(nDataUnitIndication.Data), false);

            switch (apdu.PduType)
            {
                case PduTypeEnum.ConfirmedRequest:
                    // Uses the backing field, so requests arriving before ServerUser is first read
                    // are dropped.
                    _serverUser?.ConfirmedRequestPduAccepted(nDataUnitIndication, apdu);
                    break;

                case PduTypeEnum.UnconfirmedRequest:
                    _serverUser?.UnconfirmedRequestPduAccepted(nDataUnitIndication, apdu);
                    break;

                case PduTypeEnum.SimpleAck:
                case PduTypeEnum.ComplexAck:
                case PduTypeEnum.Error:
                case PduTypeEnum.Reject:
                case PduTypeEnum.Abort:
                    var trackedPdu = (TrackedPdu)apdu;
                    // The reply key uses the sender's address, which must equal the destination
                    // address that ClientUser keyed the request by.
                    var trId = new TransactionId(nDataUnitIndication.SourceAddress, trackedPdu.InvokeId);
                    // Likewise, replies are dropped if ClientUser has not been read yet.
                    _clientUser?.Respond(trId, trackedPdu, nDataUnitIndication);
                    break;

                case PduTypeEnum.SegmentAck:
                    break;
                default:
                    // Any other PDU type throws inside the network's Indication handler.
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
