/*
 * Parses the shared input properties into typed connection settings for one BACnet device. InitOk
 * turns true only if every value parses; on any failure a message box appears instead, and
 * unparsed fields keep their -1 or empty defaults.
 */
using System;
using System.Windows;

namespace BacnetImport
{
    class InputBacnetDevice
    {
        public bool InitOk;
        public int DeviceId = -1;
        public int Network = -1;
        public string RouterIpAddress = "";
        public int Port = -1;
        public string MAC = "";
        public int TimeOut = -1;

        public InputBacnetDevice()
        {
            try
            {
                DeviceId = int.Parse(CommonParameters.Input.Properties.DeviceNumber);
                Network = int.Parse(CommonParameters.Input.Properties.NetworkNumber);
                // RouterAddress is read as host:port; without a colon, c[1] throws and control
                // goes to the catch.
                string[] c = CommonParameters.Input.Properties.RouterAddress.Split(':');
                RouterIpAddress = c[0];
                Port = int.Parse(c[1]);
                MAC = CommonParameters.Input.Properties.DeviceAddress;
                // The configured read timeout is doubled, so 1500 becomes 3000.
                TimeOut = int.Parse(CommonParameters.Input .Properties .ReadTimeout)*2 ;
                InitOk = true;
            }
            catch
            {
                MessageBox.Show(Properties.Resources.MessageNotInit, Properties.Resources .Error , MessageBoxButton.OK, MessageBoxImage.Hand);
            }
        }

    }
}
