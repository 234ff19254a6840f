/*
 * Enumerates the kinds of value a property can hold, from primitives through BACnet enumerations,
 * flags, priority arrays and schedules; values are implicit, starting at 0.
 */
namespace BACNet.Support
{
    public enum PropertyTypeEnum
    {
        Boolean,
        Unsigned,
        Integer,
        Real,
        Double,
        OctetString,
        CharacterString,
        BitString,
        Time,
        Date,
        BacNetDateTime,
        ObjectType,
        BacNetBinaryPv,
        BacnetLifeSafetyState,
        BacnetLifeSafetyMode,
        BacnetSilencedState,
        BacnetLifeSafetyOperation,
        BacnetReliability,
        BacnetStatusFlags,
        BacnetEventState,
        BacnetEngineeringUnits,
        /// <summary>
        /// Inserting a member before the end shifts every later implicit value, so stored numbers
        /// would change.
        /// </summary>
        BacnetPriorityArray,
        BacnetDeviceStatus,
        ObjectIdentifier,
        SegmentationEnum,
        PropertyIdEnum,
        BackupStateEnum,
        RestartReasonEnum,
        ServicesTypes,
        ObjectTypesSupported,
        Polarity,
        ExceptionSchedule,
        /// <summary>
        /// Last member, implicit value 32.
        /// </summary>
        WeeklySchedule
    }
}
