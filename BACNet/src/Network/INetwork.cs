/*
 * Declares the network-layer contract: requests are sent synchronously or asynchronously, and
 * received data units arrive through an event.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

namespace BACNet.Network
{
    public interface INetwork
    {
        void Send(NDataUnitRequest request);

        event EventHandler<NDataUnitIndication> Indication;

        Task SendAsync(NDataUnitRequest request, CancellationToken cancellationToken);

        /// <summary>
        /// Returns a VMacAddress for the given network number; how it is resolved depends on the
        /// implementation.
        /// </summary>
        VMacAddress GetRouter(ushort networkNumber);
    }
}
