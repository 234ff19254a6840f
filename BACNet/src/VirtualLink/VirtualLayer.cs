/*
 * Carries BACnet frames over UDP: a background thread receives each datagram, checks its four-byte
 * link header, and raises Indication with the remaining bytes. Sending goes the other way: a
 * request's data is wrapped in a unicast or broadcast header and sent from the same UdpClient.
 * VirtualLinkLayerFactory builds the outgoing requests that SendAsync accepts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Properties;
using Unity;

namespace BACNet.VirtualLink
{
	public class VirtualLayer : IDataLayer
	{
		[Dependency]
		public ILogger Logger { get; set; }
		/// <summary>
		/// Bound on every local address to the fixed port, and shared by the receive loop and
		/// SendAsync.
		/// </summary>
		private readonly UdpClient _client = new UdpClient(new IPEndPoint(IPAddress.Any, port)) { EnableBroadcast = true };
		/// <summary>
		/// Static, so every instance overwrites it with the sender of the latest packet it
		/// receives.
		/// </summary>
		public static IPEndPoint LastFrom = new IPEndPoint(IPAddress.Any, port);
		BacnetVirtualLinkControlInformation.FunctionEnum[] _knownPackets = new[]
		{
			BacnetVirtualLinkControlInformation.FunctionEnum.OriginalBroadcastNpdu,
			BacnetVirtualLinkControlInformation.FunctionEnum.OriginalUnicastNpdu
		};
		private static readonly IDataUnitFactory VllFactory = new VirtualLinkLayerFactory();
		private Thread _listening;

		public VirtualLayer()
		{
			// The loop starts in the constructor, so packets can be read and Indication raised
			// before any handler subscribes; as a background thread it does not keep the process
			// alive.
			_listening = new Thread(Listening) { IsBackground = true };
			_listening.Start();
		}

		private void Listening()
		{
			while (true)
			{
				// Any failure in parsing or in an Indication handler is logged and the loop goes
				// on to the next datagram.
				try
				{
					var endPoint = new IPEndPoint(IPAddress.Any, port);
					var packet = _client.Receive(ref endPoint);
					LastFrom = endPoint;
					var bvlPdu = GetBvlPdu(packet);

					var indication = GetIndication(bvlPdu);
					indication.VSource = new VMacAddress(endPoint.Address.GetAddressBytes(), (ushort)port);
					Logger?.Write(Resources.DataLinkPacketReceivedFromMessageFormat, endPoint.Address + ":" + endPoint.Port);
					OnIndication(indication);
				}
				catch (Exception ex)
				{
					Logger?.Write(ex.Message);
				}
			}
		}

		const int port = 47808;
		public event EventHandler<DataLinkDataUnitIndication> Indication;

		private VllDuIndication GetIndication(BvlPdu bvlPdu)
		{
			// Only original unicast and original broadcast frames are accepted; other function
			// codes throw.
			if (!_knownPackets.Contains(bvlPdu.BVLCI.Function))
				throw new ApplicationException(Resources.DataLinkUnknownPacketTypeExceptionMessage);

			return new VllDuIndication
			{
				Data = bvlPdu.Message,
				BroadCast = bvlPdu.BVLCI.Function == BacnetVirtualLinkControlInformation.FunctionEnum.OriginalBroadcastNpdu,
			};
		}

		private BvlPdu GetBvlPdu(byte[] message)
		{
			// The header is byte 0 type, byte 1 function, bytes 2-3 total length.
			if (message[0] != BacnetVirtualLinkControlInformation.Type)
				throw new ApplicationException(Resources.DataLinkWrongPacketFormatExceptionMessage);

			var bvlci = new BacnetVirtualLinkControlInformation
			{
				Function = (BacnetVirtualLinkControlInformation.FunctionEnum)message[1],
				Length = BitConverter.ToUInt16(message.Skip(2).Take(2).ToArray().ToLocalFormat(),0)
			};

			// The length counts the whole datagram including the header, so a 10-byte datagram
			// passes only with length 10 and yields a 6-byte message.
			if (bvlci.Length != message.Length)
				throw new ApplicationException(Resources.DataLinkWrongPacketLengthExceptionMessage);

			return new BvlPdu { BVLCI = bvlci, Message = message.Skip(4).ToList() };
		}

		public void Send(DataLinkDataUnitRequest request)
		{
			// Blocks the caller until the asynchronous send completes.
			SendAsync(request).Wait();
		}

		public async Task SendAsync(DataLinkDataUnitRequest request)
		{
			// Expects a VllDuRequest, such as the factory below produces.
			var bvlUnitData = request as VllDuRequest;
			var bvlPdu = GetMessage(bvlUnitData);

			var endPoint = new IPEndPoint(bvlUnitData.VDestination.Address, bvlUnitData.VDestination.Port);
			var message = bvlPdu.GetBytes().ToArray();
			await _client.SendAsync(message, message.Length, endPoint);
		}

		public IDataUnitFactory GetFactory()
		{
			return VllFactory;
		}

		private BvlPdu GetMessage(VllDuRequest message)
		{
			var result = new BvlPdu { Message = message.Data };
			result.BVLCI = new BacnetVirtualLinkControlInformation
			{
				Function = message.BroadCast
					? BacnetVirtualLinkControlInformation.FunctionEnum.OriginalBroadcastNpdu
					: BacnetVirtualLinkControlInformation.FunctionEnum.OriginalUnicastNpdu,
				Length = (ushort) (result.Message.Count + 4)
			};
			return result;
		}

		protected virtual void OnIndication(VllDuIndication e)
		{
			Indication?.Invoke(this, e);
		}
	}

	public class VirtualLinkLayerFactory : IDataUnitFactory
	{
		/// <summary>
		/// Static and shared; starts as all ones and is used by every broadcast request built after
		/// it is set.
		/// </summary>
		public static uint CurrentBroadcastAddress = uint.MaxValue;

		public DataLinkDataUnitRequest GetRequest(byte[] destination, List<byte> data)
		{
			return new VllDuRequest { VDestination = new VMacAddress(destination), Data = data };
		}

		/// <summary>
		/// Port 0xBAC0 is 47808, the same port the layer listens on.
		/// </summary>
		public DataLinkDataUnitRequest GetBroadcastRequest(List<byte> data)
		{
			return new VllDuRequest
			{
				VDestination = new VMacAddress
				{
					Address = CurrentBroadcastAddress,
					Port = 0xBAC0
				},
				Data = data,
				BroadCast = true
			};
		}
	}
}
