// Stand-in for the Gurux DLMS/COSEM libraries (Gurux.Common, Gurux.Serial, Gurux.Net,
// Gurux.DLMS and the reader helper of Gurux's examples) that 004 reads meters with; no package
// registry here serves them. Only what 004 calls is here. There is no DLMS protocol behind it:
// opening a medium and everything that needs a meter fails with an exception that 004's own catch
// paths report. Settings, OBIS objects and saved object lists are plain data.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Gurux.DLMS.Enums;
using Gurux.DLMS.Objects;

namespace Gurux.Common
{
    public interface IGXMedia
    {
        void Open();
        void Close();
    }

    public static class GXCommon
    {
        /// <summary>
        /// "01 A2 ff" or "01A2FF" gives { 0x01, 0xA2, 0xFF }; null gives an empty array.
        /// </summary>
        public static byte[] HexToBytes(string value)
        {
            var hex = (value ?? "").Replace(" ", "");
            return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
        }
    }

    /// <summary>
    /// A medium that is not here: opening it says so, closing it does nothing.
    /// </summary>
    public abstract class GXMediaStandIn : IGXMedia
    {
        public void Open()
        {
            throw new NotSupportedException("No meter connection here: " + GetType().Name + " is a stand-in");
        }

        public void Close()
        {
        }
    }
}

namespace Gurux.Serial
{
    public class GXSerial : Gurux.Common.GXMediaStandIn
    {
        public string PortName { get; set; }
        public int BaudRate { get; set; }
        public int DataBits { get; set; }
        public Parity Parity { get; set; }
        public StopBits StopBits { get; set; }
    }
}

namespace Gurux.Net
{
    public class GXNet : Gurux.Common.GXMediaStandIn
    {
        public string HostName { get; set; }
        public int Port { get; set; }
    }
}

namespace Gurux.DLMS
{
    public class GXDLMSClient
    {
        public bool AutoIncreaseInvokeID { get; set; }
        public InterfaceType InterfaceType { get; set; }
        public bool UseLogicalNameReferencing { get; set; }
        public Authentication Authentication { get; set; }
        public int ClientAddress { get; set; }
        public int ServerAddress { get; set; }
        public byte[] Password { get; set; }
        public Priority Priority { get; set; }
        public ServiceClass ServiceClass { get; set; }
        public byte InvokeID { get; set; }
        public GXDLMSObjectCollection Objects { get; } = new GXDLMSObjectCollection();

        /// <summary>
        /// HDLC server address: the logical device above the physical one, which takes 7 bits, or
        /// 14 bits when the address is 4 bytes long.
        /// </summary>
        public static int GetServerAddress(int logicalAddress, int physicalAddress, int addressSize)
        {
            return addressSize == 4 ? (logicalAddress << 14) | physicalAddress : (logicalAddress << 7) | physicalAddress;
        }
    }

    public class GXDLMSException : Exception
    {
        public GXDLMSException(AssociationResult result, string message) : base(message)
        {
            Result = result;
        }

        public AssociationResult Result { get; }
    }

    public class GXKeyValuePair<TKey, TValue>
    {
        public GXKeyValuePair(TKey key, TValue value)
        {
            Key = key;
            Value = value;
        }

        public TKey Key { get; set; }
        public TValue Value { get; set; }
    }
}

namespace Gurux.DLMS.Secure
{
    public class GXCiphering
    {
        public byte[] SystemTitle { get; set; }
        public byte[] AuthenticationKey { get; set; }
        public byte[] BlockCipherKey { get; set; }
        public byte[] DedicatedKey { get; set; }
    }

    public class GXDLMSSecureClient : GXDLMSClient
    {
        public GXDLMSSecureClient(bool useLogicalNameReferencing)
        {
            UseLogicalNameReferencing = useLogicalNameReferencing;
        }

        public GXCiphering Ciphering { get; } = new GXCiphering();
    }
}

namespace Gurux.DLMS.Enums
{
    public enum DataType
    {
        None = 0,
        Array = 1,
        Structure = 2,
        Boolean = 3,
        BitString = 4,
        Int32 = 5,
        UInt32 = 6,
        OctetString = 9,
        String = 10,
        StringUTF8 = 12,
        BCD = 13,
        Int8 = 15,
        Int16 = 16,
        UInt8 = 17,
        UInt16 = 18,
        CompactArray = 19,
        Int64 = 20,
        UInt64 = 21,
        Enum = 22,
        Float32 = 23,
        Float64 = 24,
        DateTime = 25,
        Date = 26,
        Time = 27
    }

    /// <summary>
    /// COSEM interface classes, numbered by their class id.
    /// </summary>
    public enum ObjectType
    {
        None = 0,
        Data = 1,
        Register = 3,
        ExtendedRegister = 4,
        DemandRegister = 5,
        ProfileGeneric = 7,
        Clock = 8
    }

    public enum InterfaceType
    {
        HDLC,
        WRAPPER
    }

    public enum Authentication
    {
        None,
        Low,
        High,
        HighMD5,
        HighSHA1,
        HighGMAC,
        HighSHA256,
        HighECDSA
    }

    public enum Priority
    {
        Normal,
        High
    }

    public enum ServiceClass
    {
        UnConfirmed,
        Confirmed
    }

    public enum AssociationResult
    {
        Accepted,
        PermanentRejected,
        TransientRejected
    }

    public enum Unit
    {
        None = 0,
        Hour = 5,
        Minute = 6,
        Second = 7,
        ActivePower = 27,
        ApparentPower = 28,
        ReactivePower = 29,
        ActiveEnergy = 30,
        ApparentEnergy = 31,
        ReactiveEnergy = 32,
        Current = 33,
        Voltage = 35,
        Frequency = 44,
        NoUnit = 255
    }
}

namespace Gurux.DLMS.Objects
{
    /// <summary>
    /// A COSEM object named by its logical name, "A.B.C.D.E.F".
    /// </summary>
    public class GXDLMSObject
    {
        public GXDLMSObject()
        {
        }

        protected GXDLMSObject(ObjectType type, string logicalName)
        {
            ObjectType = type;
            Name = logicalName;
        }

        public object Name { get; set; }
        public ObjectType ObjectType { get; set; }

        internal Dictionary<int, DataType> DataTypes { get; } = new Dictionary<int, DataType>();

        /// <summary>
        /// The type of an attribute as a saved object list gives it; None where none was given.
        /// </summary>
        public DataType GetDataType(int index)
        {
            return DataTypes.TryGetValue(index, out var type) ? type : DataType.None;
        }
    }

    public class GXDLMSData : GXDLMSObject
    {
        public GXDLMSData(string logicalName) : base(ObjectType.Data, logicalName)
        {
        }
    }

    public class GXDLMSRegister : GXDLMSObject
    {
        public GXDLMSRegister(string logicalName) : this(ObjectType.Register, logicalName)
        {
        }

        protected GXDLMSRegister(ObjectType type, string logicalName) : base(type, logicalName)
        {
        }

        public double Scaler { get; set; } = 1;
        public Unit Unit { get; set; }
    }

    public class GXDLMSExtendedRegister : GXDLMSRegister
    {
        public GXDLMSExtendedRegister(string logicalName) : base(ObjectType.ExtendedRegister, logicalName)
        {
        }
    }

    public class GXDLMSDemandRegister : GXDLMSObject
    {
        public GXDLMSDemandRegister(string logicalName) : base(ObjectType.DemandRegister, logicalName)
        {
        }

        public double Scaler { get; set; } = 1;
        public Unit Unit { get; set; }
    }

    public class GXDLMSCaptureObject
    {
        public int AttributeIndex { get; set; }
        public int DataIndex { get; set; }
    }

    public class GXDLMSProfileGeneric : GXDLMSObject
    {
        public GXDLMSProfileGeneric(string logicalName) : base(ObjectType.ProfileGeneric, logicalName)
        {
        }

        public List<GXKeyValuePair<GXDLMSObject, GXDLMSCaptureObject>> CaptureObjects { get; } = new List<GXKeyValuePair<GXDLMSObject, GXDLMSCaptureObject>>();
    }

    public class GXDLMSObjectCollection : List<GXDLMSObject>
    {
        /// <summary>
        /// Reads a saved object list: one element per object, named by its type, with its logical
        /// name in the LN attribute, the data type of attribute n in Tn, and a register's scaler
        /// and unit, e.g. &lt;Register LN="1.0.1.8.0.255" T2="UInt32" Scaler="0.001"
        /// Unit="ActiveEnergy" /&gt;.
        /// </summary>
        public static GXDLMSObjectCollection Load(string path)
        {
            var objects = new GXDLMSObjectCollection();
            foreach (var element in XDocument.Load(path).Root.Elements())
            {
                var type = (ObjectType) Enum.Parse(typeof(ObjectType), element.Name.LocalName);
                var ln = (string) element.Attribute("LN");
                var item = type == ObjectType.Register ? new GXDLMSRegister(ln)
                    : type == ObjectType.ExtendedRegister ? new GXDLMSExtendedRegister(ln)
                    : type == ObjectType.DemandRegister ? new GXDLMSDemandRegister(ln)
                    : type == ObjectType.ProfileGeneric ? new GXDLMSProfileGeneric(ln)
                    : type == ObjectType.Data ? new GXDLMSData(ln)
                    : new GXDLMSObject { ObjectType = type, Name = ln };
                foreach (var attribute in element.Attributes().Where(a => a.Name.LocalName.StartsWith("T")))
                    item.DataTypes[int.Parse(attribute.Name.LocalName.Substring(1))] = (DataType) Enum.Parse(typeof(DataType), attribute.Value);
                var scaler = (double?) element.Attribute("Scaler") ?? 1;
                var unit = (Unit) Enum.Parse(typeof(Unit), (string) element.Attribute("Unit") ?? "None");
                if (item is GXDLMSRegister register)
                {
                    register.Scaler = scaler;
                    register.Unit = unit;
                }
                else if (item is GXDLMSDemandRegister demand)
                {
                    demand.Scaler = scaler;
                    demand.Unit = unit;
                }
                objects.Add(item);
            }
            return objects;
        }
    }
}

namespace Gurux.DLMS.Objects.Enums
{
    /// <summary>
    /// The object enumerations live here in the library; 004 only imports the namespace.
    /// </summary>
    internal static class Namespace
    {
    }
}

namespace Gurux.DLMS.Reader
{
    using Gurux.Common;
    using Gurux.DLMS.Secure;

    /// <summary>
    /// Reads a meter through a client and a medium. Everything that talks to the meter fails here.
    /// </summary>
    public class GXDLMSReader
    {
        public GXDLMSReader(GXDLMSSecureClient client, IGXMedia media, TraceLevel trace, string invocationCounter, bool useOptimizedHdlc)
        {
            Client = client;
        }

        public GXDLMSSecureClient Client { get; }
        public int WaitTime { get; set; }
        public int RetryCount { get; set; }

        public void InitializeConnection()
        {
            throw NoMeter();
        }

        public GXDLMSObjectCollection GetAssociation(CancellationTokenSource stop)
        {
            throw NoMeter();
        }

        public void GetAssociationView(CancellationTokenSource stop)
        {
            throw NoMeter();
        }

        public object Read(GXDLMSObject item, int attributeIndex, string description, CancellationTokenSource stop)
        {
            throw NoMeter();
        }

        public string ShowValue(object value, int attributeIndex)
        {
            return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
        }

        public void Close()
        {
        }

        public void Disconnect()
        {
        }

        static Exception NoMeter()
        {
            return new NotSupportedException("DLMS is not available here: this reader is a stand-in");
        }
    }
}
