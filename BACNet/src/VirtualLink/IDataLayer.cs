using System;
using System.Threading.Tasks;
using BACNet.VirtualLink;

// ReSharper disable once CheckNamespace
namespace BACNet.VirtualLink
{
    /// <summary>
    /// This class is an abstraction layer for various data layers such as Ethernet, ARCNET, data link layers. 
    /// It uses an instance of a virtual physical layer to send / receive attached data units.
    /// </summary>
    public interface IDataLayer
    {
        /// <summary>
        /// Sends data from a remote machine (local to the data link layer)
        /// </summary>
        /// <param name="message"></param>
        void Send(DataLinkDataUnitRequest message);
        /// <summary>
        /// Returns the factory that builds requests carrying this layer's own destination address
        /// form, so callers never construct link addresses themselves.
        /// </summary>
        IDataUnitFactory GetFactory();
        /// <summary>
        /// Event that informs a listener that a remote data unit has arrived in the local machine to which it's attached
        /// </summary>
        event EventHandler<DataLinkDataUnitIndication> Indication;
        /// <summary>
        /// Asynchronous counterpart of Send; unlike the network layer it takes no cancellation
        /// token.
        /// </summary>
        Task SendAsync(DataLinkDataUnitRequest request);
    }

    /// <summary>
    /// When extends the functionality of the data units (requests and indications) in such way, that they can 
    /// handle destination address (<see cref="DataLinkDataUnitRequest"/> and source address (<see cref="DataLinkDataUnitIndication"/>.
    /// </summary>
    public interface IDataUnitFactory
    {
        /// <summary>
        /// The destination is raw bytes whose length and layout depend on the concrete link layer.
        /// </summary>
        DataLinkDataUnitRequest GetRequest(byte[] destination, System.Collections.Generic.List<byte> data);
        /// <summary>
        /// Builds a request addressed to every device reachable on this link rather than one
        /// destination.
        /// </summary>
        DataLinkDataUnitRequest GetBroadcastRequest(System.Collections.Generic.List<byte> data);
    }
}
