/*
 * Pairs a BACnet device instance number with its network address and the BacnetClient used to
 * reach that device.
 */
using System.IO.BACnet;

namespace BacnetImport
{
    public class BacNode
    {
        public BacnetAddress adr = null;
        public uint device_id = 0;

        public BacnetClient Client;

        public BacNode(BacnetClient Client, BacnetAddress adr, uint device_id)
        {
            this.adr = adr;
            this.device_id = device_id;
            this.Client = Client;
        }

        /// <summary>
        /// Returns the stored address only when the requested id equals this node's device_id, and
        /// null otherwise.
        /// </summary>
        public BacnetAddress getAddr(uint device_id)
        {
            if (this.device_id == device_id)
            {
                return adr;
            }
            return null;
        }
    }
}
