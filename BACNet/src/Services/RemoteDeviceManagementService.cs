/*
 * Sends an I-Am through the application layer's client user: IAmDevice wraps the request, together
 * with the destination, priority and security taken from the Ici, into an unconfirmed service
 * request. Ici gathers these interface control fields, and IAmDevice uses only those three of
 * them.
 */
using BACNet.Application;
using BACNet.Network;

namespace BACNet.Services
{
  public class RemoteDeviceManagementService
  {
    public RemoteDeviceManagementService(ILogger logger, ILayer appLayer)
    {
      Logger = logger;
      AppLayer = appLayer;
    }

    private ILogger Logger { get; }
    private ILayer AppLayer { get; }

    /// <summary>
    /// I Am Device function 
    /// 16.10.1 IAm Function 
    /// </summary>
    public void IAmDevice(IAmRequest request, Ici ici)
    {
      var apduRequest = new UnconfServRequest
      {
        ServiceChoice = UnconfirmedServiceChoiceEnum.IAm,
        Request = request,
        Da = ici.DestinationAddress,
        Np = ici.NetworkPriority,
        Sec = ici.Security
      };
      AppLayer.ClientUser.Send(apduRequest);
    }
  }

  public class Ici
  {
    public NlAddress DestinationAddress { get; set; }
    public NlAddress SourceAddress { get; set; }
    public PriorityEnum NetworkPriority { get; set; }
		public bool DataExpectingReply { get; set; }
    public object Security{ get; set; }
	}
}
