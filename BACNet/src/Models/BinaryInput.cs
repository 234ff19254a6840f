/*
 * Defines the binary base, which stores a BACnetBinaryPV present value, status flags, active and
 * inactive texts, a description and an elapsed-active-time counter. It also defines the binary
 * input, which adds an alarm value and a device type. Each typed property casts its dictionary
 * entry and reads or writes its Value in place, so it works on the same instance ReadProperty
 * returns.
 */
namespace BACNet.Models
{
    public abstract class BinaryValueBase : CommonObject
    {
        public BACnetBinaryPV PresentValue
        {
            // The hard cast throws InvalidCastException if AssignProperty stored a different value
            // type here; the same holds for every accessor in this file.
            get => ((EnumValue<BACnetBinaryPV>) PropertyDict[PropertyIdEnum.PresentValue]).Value;
            set => ((EnumValue<BACnetBinaryPV>) PropertyDict[PropertyIdEnum.PresentValue]).Value = value;
        }

        protected BinaryValueBase(ObjectIdentifier identifier) : base(identifier)
        {
            PropertyDict[PropertyIdEnum.PresentValue] = new EnumValue<BACnetBinaryPV>();
            PropertyDict[PropertyIdEnum.StatusFlags] = new BitStringValue<StatusFlagsEnum>();
            PropertyDict[PropertyIdEnum.ActiveText] = new CharacterStringValue("On");
            PropertyDict[PropertyIdEnum.InactiveText] = new CharacterStringValue("Off");
            // Overwrites the empty description CommonObject already stored with a new empty value.
            PropertyDict[PropertyIdEnum.Description] = new CharacterStringValue("");
            // Starts at 0 and has no accessor here, so only ReadProperty and WriteProperty reach
            // it.
            PropertyDict[PropertyIdEnum.ElapsedActiveTime] = new UIntValue(0);
        }

        public string ActiveText
        {
            get => ((CharacterStringValue) PropertyDict[PropertyIdEnum.ActiveText]).Value;
            set => ((CharacterStringValue) PropertyDict[PropertyIdEnum.ActiveText]).Value = value;
        }

        public string InactiveText
        {
            get => ((CharacterStringValue) PropertyDict[PropertyIdEnum.InactiveText]).Value;
            set => ((CharacterStringValue) PropertyDict[PropertyIdEnum.InactiveText]).Value = value;
        }

        public string Description
        {
            get => ((CharacterStringValue) PropertyDict[PropertyIdEnum.Description]).Value;
            set => ((CharacterStringValue) PropertyDict[PropertyIdEnum.Description]).Value = value;
        }
    }

    public class BinaryInput : BinaryValueBase
    {
        public BinaryInput(uint instanceNumber) : base(new ObjectIdentifier(ObjectTypeEnum.BinaryInput, instanceNumber))
        {
            PropertyDict[PropertyIdEnum.AlarmValue] = new EnumValue<BACnetBinaryPV>(BACnetBinaryPV.Inactive);
            PropertyDict[PropertyIdEnum.DeviceType] = new CharacterStringValue("");
        }

        public BACnetBinaryPV AlarmValue
        {
            get => ((EnumValue<BACnetBinaryPV>) PropertyDict[PropertyIdEnum.AlarmValue]).Value;
            set => ((EnumValue<BACnetBinaryPV>) PropertyDict[PropertyIdEnum.AlarmValue]).Value = value;
        }

        public string DeviceType
        {
            get => ((CharacterStringValue) PropertyDict[PropertyIdEnum.DeviceType]).Value;
            set => ((CharacterStringValue) PropertyDict[PropertyIdEnum.DeviceType]).Value = value;
        }
    }
}
