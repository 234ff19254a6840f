/*
 * Represents one BACnet device found by the search. It keeps the client that heard the device, its
 * address and device ID, and a list of name/value rows for the property grid. The list starts with
 * four identity rows, and rows read later from the device are appended after them. PropertyIsGet
 * records whether that later read has already succeeded.
 */
using System;
using System.Collections.Generic;
using System.IO.BACnet;
using System.Threading;

namespace BacnetImport
{
    public class BacnetDevice
    {
        public bool PropertyIsGet { get; set; }
        public List<DeviceProperties> Prop { get; }

        public BacnetClient Client;
        public BacnetAddress Address;
        public uint DeviceId;
        public CancellationTokenSource StopToken;

        public string GetNetwork()
        {
            return CommonParameters.GetNetwork(Address);
        }

        //Взять mac
        public string GetMAC()
        {
            return  CommonParameters.GetMAC(Address);
        }

        /// <summary>
        /// Fills Prop with the device ID, network, MAC and address text, so the grid has rows to
        /// show before any read. PropertyIsGet starts false, so the first click on the device
        /// starts a property read.
        /// </summary>
        public BacnetDevice(BacnetClient ClientIn, BacnetAddress AddressIn, uint DeviceIdIn)
        {
            Client = ClientIn;
            Address = AddressIn;
            DeviceId = DeviceIdIn;
            PropertyIsGet = false;
            //Добавляем в свойста
            Prop = new List<DeviceProperties>();
            Prop.Add(new DeviceProperties("Device ID", DeviceId.ToString()));
            Prop.Add(new DeviceProperties("Network", GetNetwork()));
            Prop.Add(new DeviceProperties("MAC", GetMAC()));
            Prop.Add(new DeviceProperties("Router IP Address", Address.ToString()));
        }

        /// <summary>
        /// Appends the given rows after the existing ones, in their given order, without checking
        /// for names already in the list.
        /// </summary>
        public void AddProperties(List<DeviceProperties> PropertyIn)
        {
            foreach (var P in PropertyIn)
            {
                Prop.Add(P);
            }
        }

        /// <summary>
        /// Returns the same four identity values that the constructor puts into Prop, as separate
        /// strings.
        /// </summary>
        public void GetProperties(out string DeviceIdOut, out string MAC, out string Network, out string RouterAddress)
        {
            DeviceIdOut = DeviceId.ToString();
            MAC = GetMAC();
            Network = GetNetwork();
            RouterAddress = Address.ToString();
        }

        //Взять имя устройства
        public string GetName()
        {
            // Split with a count of 1 returns the whole text as its only element, so the label is
            // the full address text, a line break, and then the device ID.
            return Address.ToString().Split(new char[] { ':' }, 1)[0] + "\n" + DeviceId.ToString();
        }
    }
}
