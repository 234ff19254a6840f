/*
 * Parses network protocol data units arriving from the data link layer and builds them for
 * outgoing sends. Incoming frames flow from the DataLayer Indication event through
 * GetNpdu(List<byte>) into either logging, for network-layer messages, or ProcessApduMessage,
 * which drops remote destinations, records the MAC each source network arrived from and raises
 * Indication. Outgoing requests go through GetNpdu(NDataUnitRequest) and SendAsync, which picks
 * broadcast or unicast using that same static router table, shared by every NetworkLayer instance.
 * ProtocolControlInformation, NlAddress and NPdu serialize headers, addresses and whole units to
 * bytes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BACNet.Properties;
using BACNet.VirtualLink;
using Unity;

namespace BACNet.Network
{
  public class NetworkLayer : INetwork
  {
    /// <summary>
    /// Subscribes to the data layer's Indication only when a data layer is given; with null,
    /// nothing is ever received.
    /// </summary>
    public NetworkLayer(IDataLayer dataLayer)
    {
      DataLayer = dataLayer;
      if (DataLayer != null)
        DataLayer.Indication += DataLayerOnIndication;
    }

    public IDataLayer DataLayer { get; private set; }

    /// <summary>
    /// Injected by the Unity container as a property and may stay null, so every use goes through
    /// the null-conditional operator.
    /// </summary>
    [Dependency]
    public ILogger Logger { get; set; }

    /// <summary>
    /// Any exception from parsing, or from Indication handlers run inside this call, is caught and
    /// only its message logged, so a malformed frame is dropped without stopping later frames.
    /// </summary>
    private void DataLayerOnIndication(object sender, DataLinkDataUnitIndication dataLinkDataUnitIndication)
    {
      try
      {
        var npdu = GetNpdu(dataLinkDataUnitIndication.Data);

        // Network-layer messages are only logged; the rest goes on to ProcessApduMessage.
        if (npdu.Npci.NetworkLayerMessage)
        {
          ProcessNetworkMessage(npdu);
        }
        else
          ProcessApduMessage(npdu, dataLinkDataUnitIndication);
      }
      catch (Exception e)
      {
        Logger?.Write(e.Message);
      }
    }

    /// <summary>
    /// Maps a source network number to the data link MAC it first arrived from; the first entry for
    /// a network is never replaced.
    /// </summary>
    private static Dictionary<ushort, byte[]> RouterMACs = new Dictionary<ushort, byte[]>();
    
    private void ProcessApduMessage(NPdu npdu, DataLinkDataUnitIndication dlDuIndication)
    {
      var npci = npdu.Npci;
      // Packets addressed to a remote network are not passed up; global broadcasts (0xFFFF) are.
      if (npci.DestinationAddress?.Net != null && npci.DestinationAddress.Net != 0xFFFF)
      {
        Logger?.Write(Resources.NetworkNoProcessingMessage);
        return;
      }

      // When the header names no source address, the data link sender's MAC is used as a source
      // with no network number.
      var niData = new NDataUnitIndication
      {
        DestinationAddress = npci.DestinationAddress,
        SourceAddress = npci.SourceAddress ?? new NlAddress() {MacAddress= dlDuIndication.Source.GetBytes()},
        Data = npdu.Nsdu,
        DataExpectingReply = npci.DataExpectingReply
      };

      // Runs before OnIndication so handlers replying to a remote network can already find its
      // router in RouterMACs.
      CheckRouterInfo(niData.SourceAddress, dlDuIndication.Source);

      OnIndication(niData);
    }

    public event EventHandler<NDataUnitIndication> Indication;

    /// <summary>
    /// A source carrying a network number came through the data link node that sent it, so that
    /// node's MAC is stored once per network. Example: a packet from network 5 relayed by MAC A
    /// stores 5 → A; later packets from network 5 via MAC B change nothing.
    /// </summary>
    private void CheckRouterInfo(NlAddress sourceAddress, MacAddressBase source)
    {
      if (sourceAddress?.Net == null)
        return;

      if (RouterMACs.ContainsKey(sourceAddress.Net.Value))
        return;
      RouterMACs[sourceAddress.Net.Value] = source.GetBytes();
    }

    /// <summary>
    /// Returns the learned MAC wrapped as a VMacAddress, or null when no packet from that network
    /// has been seen.
    /// </summary>
    public VMacAddress GetRouter(ushort networkNumber)
    {
      byte[] routerMac;
      return RouterMACs.TryGetValue(networkNumber, out routerMac) ? new VMacAddress(routerMac) : null;
    }

    private void ProcessNetworkMessage(NPdu npdu)
    {
      Logger?.Write(Resources.NetworkLayerPacketReceivedMessage);
    }

    /// <summary>
    /// Reads in wire order: version, control byte, destination address, source address, hop count
    /// (only with a destination), then message type and optional vendor id for network-layer
    /// messages; everything left is the payload. A short buffer makes Dequeue throw
    /// InvalidOperationException, which the caller logs.
    /// </summary>
    private NPdu GetNpdu(List<byte> request)
    {
      var queue = new Queue<byte>(request);
      var version = queue.Dequeue();

      if (version != 0x01) throw new ApplicationException(Resources.NetworkWrongProtocolVersionExceptionMessage);

      var controlByte = (ProtocolControlInformation.ControlByte) queue.Dequeue();

      // The low two control bits are the priority; for example control 0x24 gives priority 0 with
      // the destination and expecting-reply flags set.
      var npci = new ProtocolControlInformation
      {
        NetworkLayerMessage = controlByte.HasFlag(ProtocolControlInformation.ControlByte.NetworkLayerMessage),
        DataExpectingReply = controlByte.HasFlag(ProtocolControlInformation.ControlByte.ExpectingReply),
        NetworkPriority = (PriorityEnum) ((int) controlByte & 3)
      };

      if (controlByte.HasFlag(ProtocolControlInformation.ControlByte.DestinationSpecified))
        npci.DestinationAddress = ParseAddress(queue);

      if (controlByte.HasFlag(ProtocolControlInformation.ControlByte.SourceSpecified))
        npci.SourceAddress = ParseAddress(queue);

      // Hop count follows both addresses on the wire, so it is read here rather than right after
      // the destination.
      if (controlByte.HasFlag(ProtocolControlInformation.ControlByte.DestinationSpecified))
        npci.HopCount = queue.Dequeue();

      if (npci.NetworkLayerMessage)
      {
        npci.MessageType = queue.Dequeue();
        // Message types 0x80 and above carry a two-byte vendor id, passed through ToLocalFormat
        // before BitConverter reads it.
        if (npci.MessageType >= 0x80)
          npci.VendorId = BitConverter.ToUInt16(new[] {queue.Dequeue(), queue.Dequeue()}.ToLocalFormat(), 0);
      }

      var nsdu = queue.ToArray();

      return new NPdu
      {
        Npci = npci,
        Nsdu = nsdu
      };
    }

    /// <summary>
    /// Address layout is a two-byte network number, one length byte, then that many MAC bytes;
    /// length 0 yields an empty MAC, as for a global broadcast.
    /// </summary>
    private static NlAddress ParseAddress(Queue<byte> packet)
    {
			var address = new NlAddress()
			{
				Net = BitConverter.ToUInt16(new[] {packet.Dequeue(), packet.Dequeue()}.ToLocalFormat(), 0)
			};

			var len = packet.Dequeue();
      address.MacAddress = new byte[len];
      for (int i = 0; i < len; i++)
        address.MacAddress[i] = packet.Dequeue();
      return address;
    }

		/// <summary>
		/// Blocks until SendAsync finishes; a failure surfaces from Wait wrapped in an
		/// AggregateException.
		/// </summary>
		public void Send(NDataUnitRequest request)
	    {
		    var task = SendAsync(request, CancellationToken.None);
		    task.Wait();
	    }

		public async Task SendAsync(NDataUnitRequest request, CancellationToken cancellationToken)
    {
      // request.DestinationAddress must not be null, because the routing below reads its Net
      // without a null check.
      var netMessage = GetNpdu(request);
      var dataUnitFactory = DataLayer.GetFactory();

			DataLinkDataUnitRequest dlUnit;
			// A network number of 0xFFFF goes out as a data link broadcast; any other number goes
			// to the router learned for it, or as a broadcast while none is known; no number sends
			// straight to the MAC.
			if (request.DestinationAddress.Net != null)
				if (request.DestinationAddress.Net.Value == 0xFFFF)
					dlUnit = dataUnitFactory.GetBroadcastRequest(netMessage.GetBytes());
				else
				{
					var routerMacAddress = GetNetworkRouterMacAddress(request.DestinationAddress.Net.Value);
					dlUnit = routerMacAddress == null
						? dataUnitFactory.GetBroadcastRequest(netMessage.GetBytes())
						: dataUnitFactory.GetRequest(routerMacAddress, netMessage.GetBytes());
				}
			else
				dlUnit = dataUnitFactory.GetRequest(request.DestinationAddress.MacAddress, netMessage.GetBytes());

			await DataLayer.SendAsync(dlUnit);
    }

    private byte[] GetNetworkRouterMacAddress(ushort netNumber)
    {
		  // Null when no packet has yet come from that network.
		  byte[] routerMac;
		  return RouterMACs.TryGetValue(netNumber, out routerMac) ? routerMac : null;
    }

    /// <summary>
    /// A destination goes into the header only when it has a network number; a MAC-only destination
    /// travels in the data link frame instead. No source address is ever set, so outgoing headers
    /// carry none.
    /// </summary>
    private NPdu GetNpdu(NDataUnitRequest request)
    {
      var npci = new ProtocolControlInformation
      {
        DestinationAddress = request.DestinationAddress?.Net == null ? null : request.DestinationAddress,
        NetworkPriority = request.NetworkPriority,
        DataExpectingReply = request.DataExpectingReply
      };

      // Remote destinations start at hop count 255.
      if (npci.DestinationAddress?.Net != null)
        npci.HopCount = 255;

			return new NPdu
			{
				Npci = npci,
				Nsdu = request.Data
			};
    }

    /// <summary>
    /// Raises Indication synchronously on the thread that raised the data layer's event, inside
    /// DataLayerOnIndication's try block.
    /// </summary>
    protected virtual void OnIndication(NDataUnitIndication e)
    {
      Indication?.Invoke(this, e);
    }
	}
	
  /// <summary>
  /// Network protocol control information: the header fields that GetNpdu reads and GetBytes writes
  /// back in the same order.
  /// </summary>
  public class ProtocolControlInformation
  {
    public const byte CurrentVersion = 0x01;

    public bool NetworkLayerMessage { get; set; }
    /// <summary>
    /// Derived from the addresses, so assigning an address is what sets the matching control flag
    /// in GetBytes.
    /// </summary>
    public bool DestinationSpecified => DestinationAddress != null;
    public bool SourceSpecified => SourceAddress != null;
    public bool DataExpectingReply { get; set; }
    public NlAddress DestinationAddress { get; set; }
    public byte HopCount { get; set; }
    public NlAddress SourceAddress { get; set; }
    public PriorityEnum NetworkPriority { get; set; }
    public byte MessageType { get; set; }
    public ushort VendorId { get; set; }

    /// <summary>
    /// Starts the control byte from the priority value (0 to 3) and ORs in flags; for example
    /// priority 1 with a destination and reply expected gives 1|32|4 = 0x25.
    /// </summary>
    public List<byte> GetBytes()
    {
      var bytes = new List<byte>() {CurrentVersion};
			var control = (ControlByte)NetworkPriority;
			if (NetworkLayerMessage)
				control |= ControlByte.NetworkLayerMessage;
			if (DestinationSpecified)
				control |= ControlByte.DestinationSpecified;
			if (SourceSpecified)
				control |= ControlByte.SourceSpecified;
			if (DataExpectingReply)
				control |= ControlByte.ExpectingReply;
			
			bytes.Add((byte)control);

			if (DestinationSpecified)
				bytes.AddRange(DestinationAddress.GetBytes());
			if (SourceSpecified)
				bytes.AddRange(SourceAddress.GetBytes());
      // Written only when a destination is present, matching the parser's read order.
      if (DestinationSpecified)
				bytes.Add(HopCount);
      
      if (NetworkLayerMessage)
      {
        bytes.Add(MessageType);
        if (MessageType >= 0x80)
          bytes.AddRange(BitConverter.GetBytes(VendorId).ToNetFormat());
	    }
            
	    return bytes;
    }

    /// <summary>
    /// Bit values of the control byte; the low two bits together form the priority, which GetNpdu
    /// extracts with &amp; 3.
    /// </summary>
    [Flags]
		public enum ControlByte
		{
			NormalMessage = 0,
			UrgetnMessage = 1,
			CriticalEquipmentMessage = 2,
			LifeSafetyMessage = 3,
			ExpectingReply = 4,
			SourceSpecified = 8,
			DestinationSpecified = 32,
			NetworkLayerMessage = 128
		}


		public enum MessageTypeEnum
		{
			WhoIsRouterToNetwork = 0x00,
			AmRouterToNetwork = 0x01,
			CouldBeRouterToNetwork = 0x02,
			RejectMessageToNetwork = 0x03,
			RouterBusyToNetwork = 0x04,
			RouterAvailableToNetwork = 0x05,
			InitializeRoutingTable = 0x06,
			InitializeRoutingTableAck = 0x07,
			EstablishConnectionToNetwork = 0x08,
			DisconnectConnectionToNetwork = 0x09,
			ChallengeRequest = 0x0A,
			SecurityPayload = 0x0B,
			SecurityResponse = 0x0C,
			RequestKeyUpdate = 0x0D,
			UpdateKeySet = 0x0E,
			UpdateDistributionKey = 0x0F,
			RequestMasterKey = 0x10,
			SetMasterKey = 0x11,
			WhatIsNetworkNumber = 0x12,
			NetworkNumberIs = 0x13,
			VendorType = 0x80
		}
	}

  /// <summary>
  /// Network-layer address made of an optional network number and MAC bytes; equality compares
  /// both, the MAC by content.
  /// </summary>
  public class NlAddress
  {
    public ushort? Net { get; set; }

    public byte AddressLength => (byte) (MacAddress?.Length ?? 0);
    public byte[] MacAddress { get; set; }

    /// <summary>
    /// Writes the network number through ToNetFormat only when set, then the length byte and the
    /// MAC; a null MacAddress throws NullReferenceException here.
    /// </summary>
    public List<byte> GetBytes()
    {
      var byteList = new List<byte>();
      if (Net != null)
        byteList.AddRange(BitConverter.GetBytes(Net.Value).ToNetFormat());
      byteList.Add((byte) MacAddress.Length);
      byteList.AddRange(MacAddress);

      return byteList;
    }


		protected bool Equals(NlAddress other)
		{
			return Net == other.Net && EnumEquals(MacAddress, other.MacAddress);
		}

		private bool EnumEquals(byte[] fst, byte[] scd)
		{
			if(fst == null && scd == null) return true;
			if (fst == null || scd == null) return false;
			return fst.SequenceEqual(scd);
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			if (obj.GetType() != GetType()) return false;
			return Equals((NlAddress) obj);
		}

		/// <summary>
		/// Hashes the network number (1 when null) and each MAC byte; by operator precedence, i *
		/// 397 ^ b + 10 is (i * 397) ^ (b + 10). Equal addresses hash alike because both fields are
		/// compared by value.
		/// </summary>
		public override int GetHashCode()
		{
			unchecked
			{
				var hashCode = Net?.GetHashCode() ?? 1;
				hashCode = (hashCode*397) ^ (MacAddress == null ? 1 : MacAddress.Aggregate(1, (i, b) => i * 397 ^ b + 10));
				return hashCode;
			}
		}

		/// <summary>
		/// Equals here is the static object.Equals, which handles null operands before calling the
		/// override, so two nulls compare equal.
		/// </summary>
		public static bool operator==(NlAddress left, NlAddress right)
		{
			return Equals(left, right);
		}

		public static bool operator !=(NlAddress left, NlAddress right)
		{
			return !Equals(left, right);
		}

		/// <summary>
		/// Local broadcast has no network number and a fixed six-byte MAC.
		/// </summary>
		public static NlAddress LocalBroadCast()
		{
			return new NlAddress()
			{
				Net = null,
				MacAddress = new byte[]{255,255,255,255,186,192}
			};
		}

    /// <summary>
    /// Global broadcast uses network 0xFFFF with an empty MAC, which GetBytes encodes as length 0
    /// and SendAsync turns into a data link broadcast.
    /// </summary>
    public static NlAddress GlobalBroadCast()
    {
      return new NlAddress()
      {
        Net = 0xFFFF,
        MacAddress = new byte[]{}
      };
    }
	}

  public class NPdu
  {
    public ProtocolControlInformation Npci { get; set; }
    public byte[] Nsdu { get; set; }

    /// <summary>
    /// Header bytes followed by the payload, so Nsdu must not be null.
    /// </summary>
    public List<byte> GetBytes()
    {
      var list = Npci.GetBytes();
      list.AddRange(Nsdu);
      return list;
    }
  }
}
