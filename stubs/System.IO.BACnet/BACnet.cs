// Stand-in for System.IO.BACnet, the BACnet client library 003 is built on, which no package
// registry here serves. It holds only what 003 calls. There is no protocol behind it: it sends
// nothing and answers nothing, and every request says so with an exception that 003's own catch
// paths report. Addresses, object ids and values are plain data.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;

namespace System.IO.BACnet
{
    public class BacnetIpUdpProtocolTransport
    {
        /// <summary>
        /// Every argument is dropped, and Start opens nothing; the library's transport binds a UDP
        /// socket on the given port there.
        /// </summary>
        public BacnetIpUdpProtocolTransport(int port, bool useExclusivePort, bool dontFragment, int maxPayload, string localEndpoint)
        {
        }

        public void Start()
        {
        }
    }

    public class BacnetClient : IDisposable
    {
        /// <summary>
        /// OnIam is never raised in this stub because nothing is received, whereas the library
        /// raises it for each I-Am reply.
        /// </summary>
        public delegate void IamHandler(BacnetClient sender, BacnetAddress adr, uint deviceId, uint maxApdu, BacnetSegmentations segmentation, ushort vendorId);

        public event IamHandler OnIam;

        /// <summary>
        /// The transport and retry count are dropped and only the timeout is kept; the library's
        /// client sends through the transport and retries failed requests.
        /// </summary>
        public BacnetClient(BacnetIpUdpProtocolTransport transport, int timeout, int retries)
        {
            Timeout = timeout;
        }

        public int Timeout { get; set; }
        /// <summary>
        /// Only stored; no request is segmented here.
        /// </summary>
        public BacnetMaxSegments MaxSegments { get; set; }

        public void Start()
        {
        }

        public void WhoIs(int lowLimit = -1, int highLimit = -1)
        {
            throw NoProtocol();
        }

        public void RemoteWhoIs(string routerIp, int routerPort, int lowLimit = -1, int highLimit = -1)
        {
            throw NoProtocol();
        }

        public Task<IList<BacnetValue>> ReadPropertyAsync(BacnetAddress address, BacnetObjectId objectId, BacnetPropertyIds propertyId, byte invokeId = 0, uint arrayIndex = uint.MaxValue)
        {
            return Task.FromException<IList<BacnetValue>>(NoProtocol());
        }

        /// <summary>
        /// Only detaches the OnIam handlers; the library's client also disposes its transport.
        /// </summary>
        public void Dispose()
        {
            OnIam = null;
        }

        static Exception NoProtocol()
        {
            return new NotSupportedException("BACnet is not available here: this client is a stand-in");
        }
    }

    /// <summary>
    /// A link address: for IP, four address bytes and a two-byte port; a routed device carries its
    /// own address and network in RoutedSource.
    /// </summary>
    public class BacnetAddress
    {
        public BacnetAddressTypes type;
        public ushort net;
        public byte[] adr;
        public BacnetAddress RoutedSource;

        public BacnetAddress(BacnetAddressTypes addressType, ushort network, byte[] address)
        {
            type = addressType;
            net = network;
            adr = address ?? new byte[0];
        }

        public BacnetAddress(BacnetAddressTypes addressType, string address, ushort network)
            : this(addressType, network, null)
        {
            var parts = address.Split(':');
            var port = (ushort) (parts.Length > 1 ? int.Parse(parts[1]) : 0xBAC0);
            adr = IPAddress.Parse(parts[0]).GetAddressBytes().Concat(new[] { (byte) (port >> 8), (byte) port }).ToArray();
        }

        public override string ToString()
        {
            if (type != BacnetAddressTypes.IP || adr.Length != 6)
                return string.Join(" ", adr.Select(b => b.ToString("X2")));
            return new IPAddress(adr.Take(4).ToArray()) + ":" + ((adr[4] << 8) | adr[5]);
        }
    }

    public struct BacnetObjectId
    {
        public BacnetObjectTypes type;
        public uint instance;

        public BacnetObjectId(BacnetObjectTypes type, uint instance)
        {
            this.type = type;
            this.instance = instance;
        }

        public override string ToString()
        {
            return type + ":" + instance;
        }
    }

    public struct BacnetValue
    {
        public BacnetApplicationTags Tag;
        public object Value;

        public BacnetValue(BacnetApplicationTags tag, object value)
        {
            Tag = tag;
            Value = value;
        }
    }

    /// <summary>
    /// Property identifiers with their standard numbers.
    /// </summary>
    public enum BacnetPropertyIds
    {
        PROP_ACKED_TRANSITIONS = 0,
        PROP_ACK_REQUIRED = 1,
        PROP_ACTION = 2,
        PROP_ALL_WRITES_SUCCESSFUL = 9,
        PROP_APDU_TIMEOUT = 11,
        PROP_APPLICATION_SOFTWARE_VERSION = 12,
        PROP_ARCHIVE = 13,
        PROP_NOTIFICATION_CLASS = 17,
        PROP_CONTROLLED_VARIABLE_REFERENCE = 19,
        PROP_CONTROLLED_VARIABLE_UNITS = 20,
        PROP_CONTROLLED_VARIABLE_VALUE = 21,
        PROP_DATE_LIST = 23,
        PROP_DESCRIPTION = 28,
        PROP_DEVICE_ADDRESS_BINDING = 30,
        PROP_EFFECTIVE_PERIOD = 32,
        PROP_EVENT_ENABLE = 35,
        PROP_EVENT_STATE = 36,
        PROP_EVENT_TYPE = 37,
        PROP_EXCEPTION_SCHEDULE = 38,
        PROP_FILE_ACCESS_METHOD = 41,
        PROP_FILE_SIZE = 42,
        PROP_FILE_TYPE = 43,
        PROP_FIRMWARE_REVISION = 44,
        PROP_IN_PROCESS = 47,
        PROP_LIST_OF_GROUP_MEMBERS = 53,
        PROP_LIST_OF_OBJECT_PROPERTY_REFERENCES = 54,
        PROP_LOCATION = 58,
        PROP_MANIPULATED_VARIABLE_REFERENCE = 60,
        PROP_MAX_APDU_LENGTH_ACCEPTED = 62,
        PROP_MAX_PRES_VALUE = 65,
        PROP_MODEL_NAME = 70,
        PROP_MODIFICATION_DATE = 71,
        PROP_NOTIFY_TYPE = 72,
        PROP_NUMBER_OF_APDU_RETRIES = 73,
        PROP_NUMBER_OF_STATES = 74,
        PROP_OBJECT_IDENTIFIER = 75,
        PROP_OBJECT_LIST = 76,
        PROP_OBJECT_NAME = 77,
        PROP_OBJECT_PROPERTY_REFERENCE = 78,
        PROP_OBJECT_TYPE = 79,
        PROP_OUT_OF_SERVICE = 81,
        PROP_OUTPUT_UNITS = 82,
        PROP_EVENT_PARAMETERS = 83,
        PROP_POLARITY = 84,
        PROP_PRESENT_VALUE = 85,
        PROP_PRIORITY = 86,
        PROP_PRIORITY_ARRAY = 87,
        PROP_PRIORITY_FOR_WRITING = 88,
        PROP_PROGRAM_CHANGE = 90,
        PROP_PROGRAM_STATE = 92,
        PROP_PROTOCOL_OBJECT_TYPES_SUPPORTED = 96,
        PROP_PROTOCOL_SERVICES_SUPPORTED = 97,
        PROP_PROTOCOL_VERSION = 98,
        PROP_READ_ONLY = 99,
        PROP_RECIPIENT_LIST = 102,
        PROP_RELIABILITY = 103,
        PROP_RELINQUISH_DEFAULT = 104,
        PROP_SEGMENTATION_SUPPORTED = 107,
        PROP_SETPOINT = 108,
        PROP_SETPOINT_REFERENCE = 109,
        PROP_STATUS_FLAGS = 111,
        PROP_SYSTEM_STATUS = 112,
        PROP_UNITS = 117,
        PROP_VENDOR_IDENTIFIER = 120,
        PROP_VENDOR_NAME = 121,
        PROP_WEEKLY_SCHEDULE = 123,
        PROP_BUFFER_SIZE = 126,
        PROP_EVENT_TIME_STAMPS = 130,
        PROP_LOG_BUFFER = 131,
        PROP_LOG_DEVICE_OBJECT_PROPERTY = 132,
        PROP_ENABLE = 133,
        PROP_LOG_INTERVAL = 134,
        PROP_PROTOCOL_REVISION = 139,
        PROP_RECORD_COUNT = 141,
        PROP_START_TIME = 142,
        PROP_STOP_WHEN_FULL = 144,
        PROP_TOTAL_RECORD_COUNT = 145,
        PROP_DATABASE_REVISION = 155,
        PROP_MODE = 160,
        PROP_OPERATION_EXPECTED = 161,
        PROP_SILENCED = 163,
        PROP_TRACKING_VALUE = 164,
        PROP_ZONE_MEMBERS = 165,
        PROP_MAX_SEGMENTS_ACCEPTED = 167,
        PROP_SCHEDULE_DEFAULT = 174,
        PROP_ACCEPTED_MODES = 175,
        PROP_ADJUST_VALUE = 176,
        PROP_COUNT_BEFORE_CHANGE = 178,
        PROP_COUNT_CHANGE_TIME = 179,
        PROP_SCALE = 187,
        PROP_SCALE_FACTOR = 188,
        PROP_UPDATE_TIME = 189,
        PROP_LOGGING_TYPE = 197,
        PROP_NODE_TYPE = 208,
        PROP_SUBORDINATE_LIST = 211,
        PROP_ACTUAL_SHED_LEVEL = 212,
        PROP_DUTY_WINDOW = 213,
        PROP_EXPECTED_SHED_LEVEL = 214,
        PROP_REQUESTED_SHED_LEVEL = 218,
        PROP_SHED_DURATION = 219,
        PROP_SHED_LEVEL_DESCRIPTIONS = 220,
        PROP_SHED_LEVELS = 221,
        PROP_DOOR_EXTENDED_PULSE_TIME = 227,
        PROP_DOOR_OPEN_TOO_LONG_TIME = 229,
        PROP_DOOR_PULSE_TIME = 230,
        PROP_ACCESS_DOORS = 246,
        PROP_ACCESS_EVENT = 247,
        PROP_ACTIVATION_TIME = 254,
        PROP_ACTIVE_AUTHENTICATION_POLICY = 255,
        PROP_ASSIGNED_ACCESS_RIGHTS = 256,
        PROP_AUTHENTICATION_FACTORS = 257,
        PROP_AUTHENTICATION_STATUS = 260,
        PROP_AUTHORIZATION_MODE = 261,
        PROP_CREDENTIAL_DISABLE = 263,
        PROP_CREDENTIAL_STATUS = 264,
        PROP_CREDENTIALS = 265,
        PROP_ENTRY_POINTS = 268,
        PROP_EXIT_POINTS = 269,
        PROP_EXPIRY_TIME = 270,
        PROP_NEGATIVE_ACCESS_RULES = 288,
        PROP_NUMBER_OF_AUTHENTICATION_POLICIES = 289,
        PROP_OCCUPANCY_STATE = 296,
        PROP_POSITIVE_ACCESS_RULES = 302,
        PROP_REASON_FOR_DISABLE = 303,
        PROP_SUPPORTED_FORMATS = 304,
        PROP_USER_TYPE = 318,
        PROP_GLOBAL_IDENTIFIER = 323,
        PROP_BASE_DEVICE_SECURITY_POLICY = 327,
        PROP_DISTRIBUTION_KEY_REVISION = 328,
        PROP_DO_NOT_HIDE = 329,
        PROP_KEY_SETS = 330,
        PROP_LAST_KEY_SERVER = 331,
        PROP_NETWORK_ACCESS_SECURITY_POLICIES = 332,
        PROP_PACKET_REORDER_TIME = 333,
        PROP_SECURITY_PDU_TIMEOUT = 334,
        PROP_SECURITY_TIME_WINDOW = 335,
        PROP_SUPPORTED_SECURITY_ALGORITHM = 336,
        PROP_UPDATE_KEY_SET_TIMEOUT = 337,
        PROP_GROUP_MEMBERS = 345,
        PROP_MEMBER_STATUS_FLAGS = 347,
        PROP_EVENT_DETECTION_ENABLE = 353,
        PROP_LOCAL_FORWARDING_ONLY = 360,
        PROP_PROCESS_IDENTIFIER_FILTER = 361,
        PROP_SUBSCRIBED_RECIPIENTS = 362,
        PROP_CHANNEL_NUMBER = 366,
        PROP_CONTROL_GROUPS = 367,
        PROP_LAST_PRIORITY = 369,
        PROP_WRITE_STATUS = 370,
        PROP_BLINK_WARN_ENABLE = 373,
        PROP_DEFAULT_FADE_TIME = 374,
        PROP_DEFAULT_RAMP_RATE = 375,
        PROP_DEFAULT_STEP_INCREMENT = 376,
        PROP_EGRESS_TIME = 377,
        PROP_IN_PROGRESS = 378,
        PROP_LIGHTING_COMMAND = 380,
        PROP_LIGHTING_COMMAND_DEFAULT_PRIORITY = 381,
        PROP_EGRESS_ACTIVE = 386
    }

    /// <summary>
    /// Object types with their standard numbers.
    /// </summary>
    public enum BacnetObjectTypes
    {
        OBJECT_ANALOG_INPUT = 0,
        OBJECT_ANALOG_OUTPUT = 1,
        OBJECT_ANALOG_VALUE = 2,
        OBJECT_BINARY_INPUT = 3,
        OBJECT_BINARY_OUTPUT = 4,
        OBJECT_BINARY_VALUE = 5,
        OBJECT_DEVICE = 8,
        OBJECT_FILE = 10,
        OBJECT_LOOP = 12,
        OBJECT_MULTI_STATE_INPUT = 13,
        OBJECT_MULTI_STATE_OUTPUT = 14,
        OBJECT_NOTIFICATION_CLASS = 15,
        OBJECT_SCHEDULE = 17,
        OBJECT_AVERAGING = 18,
        OBJECT_MULTI_STATE_VALUE = 19,
        OBJECT_TRENDLOG = 20,
        OBJECT_LIFE_SAFETY_POINT = 21,
        OBJECT_LIFE_SAFETY_ZONE = 22,
        OBJECT_ACCUMULATOR = 23,
        OBJECT_PULSE_CONVERTER = 24,
        OBJECT_DATE_VALUE = 42,
        OBJECT_DATETIME_VALUE = 44,
        OBJECT_INTEGER_VALUE = 45,
        OBJECT_LARGE_ANALOG_VALUE = 46,
        OBJECT_OCTETSTRING_VALUE = 47,
        OBJECT_POSITIVE_INTEGER_VALUE = 48,
        OBJECT_LIGHTING_OUTPUT = 54
    }

    /// <summary>
    /// Application tags with their standard numbers; the last ones mark constructed values.
    /// </summary>
    public enum BacnetApplicationTags
    {
        BACNET_APPLICATION_TAG_NULL = 0,
        BACNET_APPLICATION_TAG_BOOLEAN = 1,
        BACNET_APPLICATION_TAG_UNSIGNED_INT = 2,
        BACNET_APPLICATION_TAG_SIGNED_INT = 3,
        BACNET_APPLICATION_TAG_REAL = 4,
        BACNET_APPLICATION_TAG_DOUBLE = 5,
        BACNET_APPLICATION_TAG_OCTET_STRING = 6,
        BACNET_APPLICATION_TAG_CHARACTER_STRING = 7,
        BACNET_APPLICATION_TAG_BIT_STRING = 8,
        BACNET_APPLICATION_TAG_ENUMERATED = 9,
        BACNET_APPLICATION_TAG_DATE = 10,
        BACNET_APPLICATION_TAG_TIME = 11,
        BACNET_APPLICATION_TAG_OBJECT_ID = 12,
        BACNET_APPLICATION_TAG_CONTEXT_SPECIFIC_ENCODED = 16,
        BACNET_APPLICATION_TAG_TIMESTAMP = 17,
        BACNET_APPLICATION_TAG_SPECIAL_EVENT = 18
    }

    /// <summary>
    /// Max-segments-accepted field of a confirmed request, in its high nibble.
    /// </summary>
    public enum BacnetMaxSegments
    {
        MAX_SEG0 = 0x00,
        MAX_SEG2 = 0x10,
        MAX_SEG4 = 0x20,
        MAX_SEG8 = 0x30,
        MAX_SEG16 = 0x40,
        MAX_SEG32 = 0x50,
        MAX_SEG64 = 0x60,
        MAX_SEG65 = 0x70
    }

    /// <summary>
    /// Segmentation a device supports.
    /// </summary>
    public enum BacnetSegmentations
    {
        SEGMENTATION_BOTH = 0,
        SEGMENTATION_TRANSMIT = 1,
        SEGMENTATION_RECEIVE = 2,
        SEGMENTATION_NONE = 3
    }

    /// <summary>
    /// Engineering units with their standard numbers.
    /// </summary>
    public enum BacnetUnitsId
    {
        UNITS_SQUARE_METERS = 0,
        UNITS_MILLIAMPERES = 2,
        UNITS_AMPERES = 3,
        UNITS_VOLTS = 5,
        UNITS_WATTS = 47,
        UNITS_KILOWATTS = 48,
        UNITS_DEGREES_CELSIUS = 62,
        UNITS_DEGREES_KELVIN = 63,
        UNITS_DEGREES_FAHRENHEIT = 64,
        UNITS_NO_UNITS = 95,
        UNITS_PERCENT = 98
    }

    /// <summary>
    /// Kind of link address.
    /// </summary>
    public enum BacnetAddressTypes
    {
        /// <summary>
        /// Only two kinds exist here; the library also has kinds for MS/TP, Ethernet and other
        /// links, so addresses of those kinds cannot be made with this stub.
        /// </summary>
        None = 0,
        IP = 1
    }
}

namespace System.IO.BACnet.Serialize
{
    /// <summary>
    /// The encoders live here in the library; 003 only imports the namespace.
    /// </summary>
    internal static class Services
    {
    }
}
