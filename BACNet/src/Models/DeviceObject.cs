/*
 * Models the device that owns the other objects. Its constructor fills the property table with
 * identity, protocol and timing defaults, and the class keeps a private map from identifier to
 * child object. AddObject records a child both in that map and in the ObjectList array, so a
 * client reading ObjectList sees the identifiers that Contains and Get resolve. Get turns a
 * missing identifier into ObjectNotFoundException.
 */
using System.Collections.Generic;

namespace BACNet.Models
{
    /// <summary>
    /// BACnet device object
    /// </summary>
    public class DeviceObject : CommonObject
    {
        /// <summary>
        /// Soft accessor: it reads 0 and ignores writes when the entry is not a UIntValue, unlike
        /// the hard casts of SegmentationSupported and VendorId, which throw.
        /// </summary>
        public uint MaxApduLengthAccepted
        {
            get => (PropertyDict[PropertyIdEnum.MaxApduLengthAccepted] as UIntValue)?.Value ?? 0;
            set
            {
                if (PropertyDict[PropertyIdEnum.MaxApduLengthAccepted] is UIntValue v) v.Value = value;
            }
        }

        /// <summary>
        /// Keyed by each child's ObjectIdentifier, so lookups rely on that type's equality and
        /// hash; kept apart from PropertyDict so children are not exposed as properties.
        /// </summary>
        private Dictionary<ObjectIdentifier, CommonObject> SubObjects { get; } =
            new Dictionary<ObjectIdentifier, CommonObject>();


        public DeviceObject(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.Device, instanceNumber))
        {
            // Uses the ObjectName setter, which changes the CharacterStringValue that CommonObject
            // created rather than adding an entry.
            ObjectName = "Test Device";
            PropertyDict[PropertyIdEnum.SystemStatus] = new EnumValue<DeviceStatusEnum>(DeviceStatusEnum.Operational);
            PropertyDict[PropertyIdEnum.VendorIdentifier] = new UIntValue(62932);
            PropertyDict[PropertyIdEnum.VendorName] = new CharacterStringValue( "Example Device Vendor");
            PropertyDict[PropertyIdEnum.SegmentationSupported] = new EnumValue<SegmentationEnum>(SegmentationEnum.NoSegmentation);
            PropertyDict[PropertyIdEnum.MaxSegmentsAccepted] = new UIntValue(1);
            // Starts empty; AddObject appends each child's identifier in the order the children
            // are added.
            PropertyDict[PropertyIdEnum.ObjectList] = new Array<ObjectIdentifier>();
            PropertyDict[PropertyIdEnum.MaxApduLengthAccepted] = new UIntValue(1476);
            // Bit string built from the four services listed; ProtocolObjectTypesSupported below
            // is built the same way from six object types.
            PropertyDict[PropertyIdEnum.ProtocolServicesSupported] = new BitStringValue<ServicesEnum>(
                new[]
                {
                    ServicesEnum.ReadProperty,
                    ServicesEnum.ReadPropertyMultiple,
                    ServicesEnum.WriteProperty,
                    ServicesEnum.IAm
                });
            PropertyDict[PropertyIdEnum.ProtocolObjectTypesSupported] = new BitStringValue<ObjectTypeEnum>(new[]
            {
                ObjectTypeEnum.AnalogInput,
                ObjectTypeEnum.AnalogOutput,
                ObjectTypeEnum.AnalogValue,
                ObjectTypeEnum.BinaryInput,
                ObjectTypeEnum.BinaryOutput,
                ObjectTypeEnum.BinaryValue
            });
            PropertyDict[PropertyIdEnum.ProtocolVersion] = new UIntValue(1);
            PropertyDict[PropertyIdEnum.ProtocolRevision] = new UIntValue(10);
            PropertyDict[PropertyIdEnum.ModelName] = new CharacterStringValue("Симулятор BACNet v 0.1");
            PropertyDict[PropertyIdEnum.FirmwareRevision] = new CharacterStringValue("Microsoft .Net Framework 4.6");
            PropertyDict[PropertyIdEnum.ApplicationSoftwareVersion] = new CharacterStringValue("v 0.1.0.0");
            PropertyDict[PropertyIdEnum.SerialNumber] = new CharacterStringValue("01:00:00");
            PropertyDict[PropertyIdEnum.ProfileName] = new CharacterStringValue("TestProfile");
            PropertyDict[PropertyIdEnum.ApduTimeout] = new UIntValue(6000);
            PropertyDict[PropertyIdEnum.NumberOfApduRetries] = new UIntValue(3);
            PropertyDict[PropertyIdEnum.DatabaseRevision] = new UIntValue(0);
            PropertyDict[PropertyIdEnum.ApduSegmentTimeout] = new UIntValue(5000);
            PropertyDict[PropertyIdEnum.BackupAndRestoreState] = new EnumValue<BackupState>(BackupState.Idle);
            PropertyDict[PropertyIdEnum.LastRestartReason] = new EnumValue<RestartReason>(RestartReason.Coldstart);
        }

        public SegmentationEnum SegmentationSupported
        {
            get => ((EnumValue<SegmentationEnum>) PropertyDict[PropertyIdEnum.SegmentationSupported]).Value;
            set => ((EnumValue<SegmentationEnum>) PropertyDict[PropertyIdEnum.SegmentationSupported]).Value = value;
        }

        public ushort VendorId
        {
            // The cast to ushort keeps the low 16 bits: 62932 reads back unchanged, while a stored
            // 70000 would read as 4464.
            get => (ushort) ((UIntValue) PropertyDict[PropertyIdEnum.VendorIdentifier]).Value;
            set => ((UIntValue) PropertyDict[PropertyIdEnum.VendorIdentifier]).Value = value;
        }

        /// <summary>
        /// Adds to SubObjects first, so a duplicate identifier makes Dictionary.Add throw
        /// ArgumentException before ObjectList changes. If the ObjectList entry is not an
        /// Array&lt;ObjectIdentifier&gt;, only SubObjects gets the child.
        /// </summary>
        public void AddObject(CommonObject objectBase)
        {
            SubObjects.Add(objectBase.ObjectIdentifier, objectBase);
            if (PropertyDict[PropertyIdEnum.ObjectList] is Array<ObjectIdentifier> a)
            {
                a.Add(objectBase.ObjectIdentifier);
            }
        }

        public bool Contains(ObjectIdentifier id) => SubObjects.ContainsKey(id);

        /// <summary>
        /// Checks the key first, so a missing child raises ObjectNotFoundException carrying the
        /// identifier instead of KeyNotFoundException; use Contains to test without catching.
        /// </summary>
        public CommonObject Get(ObjectIdentifier objectIdentifier)
        {
            if(!SubObjects.ContainsKey(objectIdentifier))
                throw new ObjectNotFoundException(objectIdentifier);
            return SubObjects[objectIdentifier];
        }
    }
}
