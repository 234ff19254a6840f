/*
 * Network-layer data units: a request holds destination, payload, priority and reply flag, and an
 * indication adds the source address.
 */
namespace BACNet.Network
{
  public abstract class NetworkDataUnit
  {
    public object SecurityParameters { get; set; }
  }

  public class NDataUnitRequest : NetworkDataUnit
  {
    public NlAddress DestinationAddress { get; set; }
    public byte[] Data { get; set; }
    public PriorityEnum NetworkPriority { get; set; }
    public bool DataExpectingReply { get; set; }
  }

  public class NDataUnitIndication : NDataUnitRequest
  {
    public NlAddress SourceAddress { get; set; }
  }
}
