/*
 * Shape of the meter profile the server supplies: Properties holds the session settings and
 * NodeProperties the COM port and IP settings. There is no extension-data member, so JSON members
 * not listed here are dropped on reading.
 */
namespace DlmsImport
{
    /// <summary>
    /// The server's profile of the meter and of its connection.
    /// </summary>
    public class JsonInput
    {
        public PropertiesInput Properties { get; set; }
        public NodePropertiesInput NodeProperties { get; set; }

        public class PropertiesInput
        {
            /// <summary>
            /// Every setting is a string, numeric ones included, so conversion and checking happen
            /// wherever they are read.
            /// </summary>
            public string IncreaseInvokeID { get; set; }
            public string InterfaceType { get; set; }
            public string Authentication { get; set; }
            public string ClientAddress { get; set; }
            public string ServerAddress { get; set; }
            public string AddressDevice { get; set; }
            public string Password { get; set; }
            /// <summary>
            /// These four are camel-cased unlike the rest; a case-sensitive deserializer matches
            /// them only against JSON members spelled the same way.
            /// </summary>
            public string systemTitle { get; set; }
            public string authenticationKey { get; set; }
            public string blockCipherKey { get; set; }
            public string dedicatedKey { get; set; }
        }

        public class NodePropertiesInput
        {
            /// <summary>
            /// The COM fields and the IP fields sit side by side in one class.
            /// </summary>
            public string TypeNode { get; set; }
            public string COMPort { get; set; }
            public string COMSpeed { get; set; }
            public string COMData { get; set; }
            public string COMParitet { get; set; }
            public string COMStop { get; set; }
            public string IPAddress { get; set; }
            public string IPPort { get; set; }
        }
    }
}
