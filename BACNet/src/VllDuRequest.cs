/*
 * Virtual-link request and indication types that view the base Destination and Source as
 * VMacAddress and add a broadcast flag.
 */
namespace BACNet
{
    public class VllDuRequest : DataLinkDataUnitRequest
    {
        public VMacAddress VDestination
        {
            // The as cast gives null when the stored address is a different MacAddressBase type.
            get { return Destination as VMacAddress; }
            set { Destination = value; }
        }

        public bool BroadCast { get; set; }
    }

    public class VllDuIndication : DataLinkDataUnitIndication
    {
        public VMacAddress VDestination
        {
            get { return Destination as VMacAddress; }
            set { Destination = value; }
        }

        public VMacAddress VSource
        {
            // Reads the inherited Source the same way, so another address type gives null.
            get { return Source as VMacAddress; }
            set { Source = value; }
        }

        public bool BroadCast { get; set; }
    }
}
