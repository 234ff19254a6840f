/*
 * Holds the fixed metadata for reading BACnet object properties: which value type each (object
 * type, property) pair carries, which parser decodes that value type, which OPC data type it maps
 * to, and a default value per type. The constructor fills the pair table once through
 * GetPropertiesInfo, and callers go through the Instance property or a new instance. A lookup
 * chain runs from an object type and property id through GetPropertyInfo or IsSupported to a
 * PropertyTypeEnum. That type is then handed to GetPropertyParser, GetOpcDataType or
 * GetDefaultValue. After construction, the shown code only reads the three tables.
 */
using System;
using System.Collections.Generic;
using BACNet.Models;

namespace BACNet.Support
{
  public class SupportInformation
  {
    /// <summary>
    /// One shared parser instance per value type, handed out by GetPropertyParser and
    /// CountValueParser. ObjectTypeEnum appears twice for different reasons. ObjectType decodes a
    /// single enum value with EnumValueParser, while ObjectTypesSupported decodes a bit string
    /// whose bit positions are named by that enum. The plain BitString entry uses the non-generic
    /// BitStringValueParser. The initializer calls Add, so listing a key twice would throw
    /// ArgumentException when the instance is created.
    /// </summary>
    private readonly Dictionary<PropertyTypeEnum,PropValueParserBase> _propertyParsers = new Dictionary<PropertyTypeEnum, PropValueParserBase>
    {
      {PropertyTypeEnum.Unsigned, new UintPropValueParser()},
      {PropertyTypeEnum.Integer, new IntPropValueParser()},
      {PropertyTypeEnum.Real, new RealValueParser()},
      {PropertyTypeEnum.Double, new DoubleValueParser()},
      {PropertyTypeEnum.ObjectIdentifier, new ObjectIdParser()},
      {PropertyTypeEnum.CharacterString, new CharacterStringValueParser()},
      {PropertyTypeEnum.ObjectType, new EnumValueParser<ObjectTypeEnum>()},
      {PropertyTypeEnum.BacNetBinaryPv, new EnumValueParser<BACnetBinaryPV>()},
      {PropertyTypeEnum.PropertyIdEnum, new EnumValueParser<PropertyIdEnum>()},
      {PropertyTypeEnum.BacnetReliability, new EnumValueParser<BacNetReliabilityEnum>()},
      {PropertyTypeEnum.BacnetDeviceStatus, new EnumValueParser<DeviceStatusEnum>()},
      {PropertyTypeEnum.SegmentationEnum, new EnumValueParser<SegmentationEnum>()},
      {PropertyTypeEnum.BackupStateEnum, new EnumValueParser<BackupState>()},
      {PropertyTypeEnum.RestartReasonEnum, new EnumValueParser<RestartReason>()},
      {PropertyTypeEnum.ServicesTypes, new BitStringValueParser<ServicesEnum>()},
      {PropertyTypeEnum.ObjectTypesSupported, new BitStringValueParser<ObjectTypeEnum>()},
      {PropertyTypeEnum.BacnetStatusFlags, new BitStringValueParser<StatusFlagsEnum>()},
      {PropertyTypeEnum.BitString, new BitStringValueParser()},
      {PropertyTypeEnum.BacnetEngineeringUnits, new EnumValueParser<BacNetEngineeringUnitsEnum>()},
      {PropertyTypeEnum.BacnetLifeSafetyMode, new EnumValueParser<LifeSafetyModeEnum>()},
      {PropertyTypeEnum.BacnetLifeSafetyState, new EnumValueParser<LifeSafetyStateEnum>()},
      {PropertyTypeEnum.BacnetSilencedState, new EnumValueParser<SilencedStateEnum>()},
      {PropertyTypeEnum.BacnetLifeSafetyOperation, new EnumValueParser<LifeSafetyOperationEnum>()},
      {PropertyTypeEnum.Polarity, new EnumValueParser<PolarityEnum>()},
      {PropertyTypeEnum.BacnetEventState, new EnumValueParser<BacNetEventStateEnum>()},

      {PropertyTypeEnum.Boolean, new BooleanValueParser()},
      {PropertyTypeEnum.OctetString, new OctetStringValueParser()},
      {PropertyTypeEnum.Time, new TimeValueParser()},
      {PropertyTypeEnum.Date, new DateValueParser()},
      {PropertyTypeEnum.BacNetDateTime, new DateTimeValueParser()},
      {PropertyTypeEnum.WeeklySchedule, new WeeklyScheduleValueParser()},
      {PropertyTypeEnum.ExceptionSchedule, new ExceptionScheduleValueParser()}
    };

    /// <summary>
    /// OPC data type for each value type, read only by GetOpcDataType. Six parseable types have no
    /// entry: ObjectIdentifier, ObjectType, PropertyIdEnum, ServicesTypes, ObjectTypesSupported and
    /// BacnetStatusFlags. Both schedule types map to String, and Time, Date and BacNetDateTime all
    /// map to DateTime.
    /// </summary>
    private readonly Dictionary<PropertyTypeEnum, MOpcDtEnum> OpcServerDataTypes = new Dictionary<PropertyTypeEnum, MOpcDtEnum>
    {
      {PropertyTypeEnum.Unsigned, MOpcDtEnum.UInt32},
      {PropertyTypeEnum.Integer, MOpcDtEnum.Int32},
      {PropertyTypeEnum.Real, MOpcDtEnum.Float},
      {PropertyTypeEnum.Double, MOpcDtEnum.Double},
      {PropertyTypeEnum.BacnetReliability, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BacnetDeviceStatus, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.SegmentationEnum, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BackupStateEnum, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.RestartReasonEnum, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BitString, MOpcDtEnum.ByteString},
      {PropertyTypeEnum.BacnetEngineeringUnits, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.Polarity, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.CharacterString, MOpcDtEnum.String},
      {PropertyTypeEnum.BacNetBinaryPv, MOpcDtEnum.Bool},
      {PropertyTypeEnum.Boolean, MOpcDtEnum.Bool},
      {PropertyTypeEnum.BacnetEventState, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BacnetLifeSafetyMode, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BacnetLifeSafetyState, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BacnetSilencedState, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.BacnetLifeSafetyOperation, MOpcDtEnum.UInt16},
      {PropertyTypeEnum.OctetString, MOpcDtEnum.ByteString},
      {PropertyTypeEnum.Time, MOpcDtEnum.DateTime},
      {PropertyTypeEnum.Date, MOpcDtEnum.DateTime},
      {PropertyTypeEnum.BacNetDateTime, MOpcDtEnum.DateTime},
      {PropertyTypeEnum.WeeklySchedule, MOpcDtEnum.String},
      {PropertyTypeEnum.ExceptionSchedule, MOpcDtEnum.String}
    };

    /// <summary>
    /// Keyed by (object type, property id) and filled once by the constructor. Lookups build a
    /// fresh ObjPropKey each time, so matching depends on ObjPropKey's own equality.
    /// </summary>
    private readonly Dictionary<ObjPropKey, PropertyInfo> _propertiesInfo;

    /// <summary>
    /// Each instance builds its own copy of the pair table. The constructor is public, so instances
    /// made outside Instance do not share tables with it.
    /// </summary>
    public SupportInformation()
    {
      _propertiesInfo = GetPropertiesInfo();
    }

    /// <summary>
    /// Writes through the indexer, so a second call for the same pair replaces the earlier entry
    /// instead of throwing. It never sets IsArray, which is why the array-valued entries are
    /// written directly with an object initializer.
    /// </summary>
    private static void Register(Dictionary<ObjPropKey, PropertyInfo> r, ObjectTypeEnum objectType, PropertyIdEnum propertyId,
      PropertyTypeEnum propType)
    {
      r[new ObjPropKey(objectType, propertyId)] = new PropertyInfo(propType);
    }

    /// <summary>
    /// Builds the table in three layers, and the order decides the result. First come six
    /// PresentValue seeds, then the common loop over every ObjectTypeEnum member, then the per-type
    /// blocks, which overwrite by key. Example: (AnalogInput, PresentValue) is absent after the
    /// common loop because PresentValue is not in it. The analog loop then adds it as Real.
    /// (Accumulator, PresentValue) comes from the seed as Unsigned and is never touched again.
    /// </summary>
    private static Dictionary<ObjPropKey, PropertyInfo> GetPropertiesInfo()
    {
      // The collection initializer uses Add, unlike the later writes. Two equal keys here would
      // throw, and the exception would surface from the constructor and from the first Instance
      // access.
      var r = new Dictionary<ObjPropKey, PropertyInfo>
      {
        {
          new ObjPropKey(ObjectTypeEnum.Accumulator, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.Unsigned)
        },
        {
          new ObjPropKey(ObjectTypeEnum.Calendar, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.Boolean)
        },
        {
          new ObjPropKey(ObjectTypeEnum.Command, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.Unsigned)
        },
        {
          new ObjPropKey(ObjectTypeEnum.CharacterStringValue, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.CharacterString)
        },
        {
          new ObjPropKey(ObjectTypeEnum.DateTimeValue, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.BacNetDateTime)
        },
        {
          new ObjPropKey(ObjectTypeEnum.BitStringValue, PropertyIdEnum.PresentValue),
          new PropertyInfo(PropertyTypeEnum.BitString)
        }
      };

      // COMMON
      foreach (ObjectTypeEnum objectType in Enum.GetValues(typeof (ObjectTypeEnum)))
      {
        // Runs for every ObjectTypeEnum member before any per-object block. The blocks below
        // assign by key, so they replace these entries. Moving this loop below them would reverse
        // which entry wins.
        Register(r, objectType, PropertyIdEnum.ObjectIdentifier, PropertyTypeEnum.ObjectIdentifier);
        Register(r, objectType, PropertyIdEnum.ObjectType, PropertyTypeEnum.ObjectType);
        Register(r, objectType, PropertyIdEnum.ObjectName, PropertyTypeEnum.CharacterString);
        Register(r, objectType, PropertyIdEnum.Description, PropertyTypeEnum.CharacterString);
        Register(r, objectType, PropertyIdEnum.EventState, PropertyTypeEnum.BacnetEventState);
        Register(r, objectType, PropertyIdEnum.Reliability, PropertyTypeEnum.BacnetReliability);
        Register(r, objectType, PropertyIdEnum.StatusFlags, PropertyTypeEnum.BacnetStatusFlags);
        Register(r, objectType, PropertyIdEnum.OutOfService, PropertyTypeEnum.Boolean);
        Register(r, objectType, PropertyIdEnum.ProfileName, PropertyTypeEnum.CharacterString);
        // Registered for every object type, not only those with analog values. So (Device, Units)
        // resolves to BacnetEngineeringUnits and passes IsSupported.
        Register(r, objectType, PropertyIdEnum.Units, PropertyTypeEnum.BacnetEngineeringUnits);
        // Written directly rather than through Register, so IsArray can be set. The element type
        // is PropertyIdEnum, decoded by EnumValueParser<PropertyIdEnum>.
        r[new ObjPropKey(objectType, PropertyIdEnum.PropertyList)] = new PropertyInfo(PropertyTypeEnum.PropertyIdEnum) { IsArray = true };
      }

      // AnalogValue != BinaryValue
      foreach (var objectType in new[] { ObjectTypeEnum.AnalogValue, ObjectTypeEnum.AnalogInput, ObjectTypeEnum.AnalogOutput })
      {
        // Only these three object types get Real here. LargeAnalogValue is handled separately with
        // Double, so its value goes through DoubleValueParser and maps to the OPC Double type.
        Register(r, objectType, PropertyIdEnum.PresentValue, PropertyTypeEnum.Real);
        Register(r, objectType, PropertyIdEnum.Units, PropertyTypeEnum.BacnetEngineeringUnits);
        Register(r, objectType, PropertyIdEnum.RelinquishDefault, PropertyTypeEnum.Real);
      }

      // Analog value
      Register(r, ObjectTypeEnum.LargeAnalogValue, PropertyIdEnum.PresentValue, PropertyTypeEnum.Double);
      Register(r, ObjectTypeEnum.LargeAnalogValue, PropertyIdEnum.OutOfService, PropertyTypeEnum.Boolean);
      Register(r, ObjectTypeEnum.LargeAnalogValue, PropertyIdEnum.StatusFlags, PropertyTypeEnum.BacnetStatusFlags);

      // Signed versus unsigned matters downstream. Integer selects IntPropValueParser and OPC
      // Int32, while Unsigned selects UintPropValueParser and OPC UInt32. GetDefaultValue also
      // boxes int 0 and uint 0 respectively.
      Register(r, ObjectTypeEnum.IntegerValue, PropertyIdEnum.PresentValue, PropertyTypeEnum.Integer);

      Register(r, ObjectTypeEnum.PositiveIntegerValue, PropertyIdEnum.PresentValue, PropertyTypeEnum.Unsigned);

      // BinaryValue
      foreach (var objectType in new[] { ObjectTypeEnum.BinaryValue, ObjectTypeEnum.BinaryInput, ObjectTypeEnum.BinaryOutput })
      {
        // Binary present values are decoded as the BACnetBinaryPV enum but map to the OPC Bool
        // type. GetDefaultValue gives BACnetBinaryPV.Inactive for them.
        r[new ObjPropKey(objectType, PropertyIdEnum.PresentValue)] =
          new PropertyInfo(PropertyTypeEnum.BacNetBinaryPv);
        r[new ObjPropKey(objectType, PropertyIdEnum.ActiveText)] =
          new PropertyInfo(PropertyTypeEnum.CharacterString);
        r[new ObjPropKey(objectType, PropertyIdEnum.InactiveText)] =
          new PropertyInfo(PropertyTypeEnum.CharacterString);
        r[new ObjPropKey(objectType, PropertyIdEnum.Description)] =
          new PropertyInfo(PropertyTypeEnum.CharacterString);
        r[new ObjPropKey(objectType, PropertyIdEnum.ElapsedActiveTime)] =
          new PropertyInfo(PropertyTypeEnum.Unsigned);
        r[new ObjPropKey(objectType, PropertyIdEnum.AlarmValue)] =
          new PropertyInfo(PropertyTypeEnum.BacNetBinaryPv);
        r[new ObjPropKey(objectType, PropertyIdEnum.DeviceType)] =
          new PropertyInfo(PropertyTypeEnum.CharacterString);
        r[new ObjPropKey(objectType, PropertyIdEnum.Polarity)] =
          new PropertyInfo(PropertyTypeEnum.Polarity);
        r[new ObjPropKey(objectType, PropertyIdEnum.RelinquishDefault)] =
          new PropertyInfo(PropertyTypeEnum.BacNetBinaryPv);
      }

      // Device
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.SystemStatus)] =
        new PropertyInfo(PropertyTypeEnum.BacnetDeviceStatus);
      // Device-only properties. None of these keys are touched by the common loop, so each is set
      // exactly once here.
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.VendorName)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.Location)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.VendorIdentifier)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.SegmentationSupported)] =
        new PropertyInfo(PropertyTypeEnum.SegmentationEnum);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ModelName)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.FirmwareRevision)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ApplicationSoftwareVersion)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.SerialNumber)] =
        new PropertyInfo(PropertyTypeEnum.CharacterString);
      // The only IsArray entry besides the per-type PropertyList entries. Its elements use
      // ObjectIdParser, and ObjectIdentifier has no OPC mapping, so GetOpcDataType returns false
      // for it.
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ObjectList)] =
        new PropertyInfo(PropertyTypeEnum.ObjectIdentifier) {IsArray = true};
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolVersion)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolRevision)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.MaxSegmentsAccepted)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.MaxApduLengthAccepted)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      // Bit-string property whose bits are named by ServicesEnum. It has no OPC mapping and no
      // GetDefaultValue case, so that method returns the "Not supported" string for it.
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolServicesSupported)] =
        new PropertyInfo(PropertyTypeEnum.ServicesTypes);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ApduTimeout)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ApduSegmentTimeout)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.NumberOfApduRetries)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.DatabaseRevision)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.BackupAndRestoreState)] =
        new PropertyInfo(PropertyTypeEnum.BackupStateEnum);
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.LastRestartReason)] =
        new PropertyInfo(PropertyTypeEnum.RestartReasonEnum);
      // Decoded by BitStringValueParser<ObjectTypeEnum>, a different parser from the single-value
      // ObjectType entry, even though both use the same enum.
      r[new ObjPropKey(ObjectTypeEnum.Device, PropertyIdEnum.ProtocolObjectTypesSupported)] =
        new PropertyInfo(PropertyTypeEnum.ObjectTypesSupported);

      // Accumulater
      r[new ObjPropKey(ObjectTypeEnum.Accumulator, PropertyIdEnum.MaxPresValue)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);

      // Averaging
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.MinimumValue)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      // Averaging statistics are Real and the sample and window counters are Unsigned. Averaging
      // has no PresentValue entry, so (Averaging, PresentValue) is unsupported.
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.MaximumValue)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.AverageValue)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.AttemptedSamples)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.ValidSamples)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.WindowInterval)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.Averaging, PropertyIdEnum.WindowSamples)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);

      // EventEnrollment
      r[new ObjPropKey(ObjectTypeEnum.EventEnrollment, PropertyIdEnum.StatusFlags)] 
        = new PropertyInfo(PropertyTypeEnum.BacnetStatusFlags);

      // File
      r[new ObjPropKey(ObjectTypeEnum.File, PropertyIdEnum.FileSize)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      // Archive and ReadOnly are Boolean, which maps to OPC Bool and defaults to false.
      r[new ObjPropKey(ObjectTypeEnum.File, PropertyIdEnum.Archive)] 
        = new PropertyInfo(PropertyTypeEnum.Boolean);
      r[new ObjPropKey(ObjectTypeEnum.File, PropertyIdEnum.ReadOnly)] 
        = new PropertyInfo(PropertyTypeEnum.Boolean);

      // Loop
      r[new ObjPropKey(ObjectTypeEnum.Loop, PropertyIdEnum.PresentValue)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      // Loop PresentValue is Real like the analog types. Setpoint is registered only for Loop, so
      // (AnalogValue, Setpoint) fails IsSupported.
      r[new ObjPropKey(ObjectTypeEnum.Loop, PropertyIdEnum.Setpoint)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.Loop, PropertyIdEnum.ControlledVariableValue)] 
        = new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.Loop, PropertyIdEnum.PriorityForWriting)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);

      // MultiState
      r[new ObjPropKey(ObjectTypeEnum.MultiStateInput, PropertyIdEnum.PresentValue)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      // MultiStateInput gets no RelinquishDefault entry, unlike the Value and Output variants
      // below.
      r[new ObjPropKey(ObjectTypeEnum.MultiStateInput, PropertyIdEnum.NumberOfStates)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateValue, PropertyIdEnum.PresentValue)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateValue, PropertyIdEnum.RelinquishDefault)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateValue, PropertyIdEnum.NumberOfStates)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateOutput, PropertyIdEnum.PresentValue)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateOutput, PropertyIdEnum.RelinquishDefault)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.MultiStateOutput, PropertyIdEnum.NumberOfStates)] 
        = new PropertyInfo(PropertyTypeEnum.Unsigned);

      // Notification class
      r[new ObjPropKey(
        ObjectTypeEnum.NotificationClass,
        PropertyIdEnum.NotificationClass)] = new PropertyInfo(PropertyTypeEnum.Unsigned);

      // Pulse Converter
      r[new ObjPropKey(ObjectTypeEnum.PulseConverter, PropertyIdEnum.PresentValue)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      // ScaleFactor and AdjustValue are Real, while Count and CountBeforeChange use the same
      // Unsigned parser that CountValueParser returns.
      r[new ObjPropKey(ObjectTypeEnum.PulseConverter, PropertyIdEnum.ScaleFactor)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.PulseConverter, PropertyIdEnum.AdjustValue)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.PulseConverter, PropertyIdEnum.Count)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.PulseConverter, PropertyIdEnum.CountBeforeChange)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);

      // Schedule
      r[new ObjPropKey(ObjectTypeEnum.Schedule, PropertyIdEnum.WeeklySchedule)] =
        new PropertyInfo(PropertyTypeEnum.WeeklySchedule);
      // Both schedule types have dedicated parsers and map to OPC String. Neither has a
      // GetDefaultValue case, so a default request yields the "Not supported" string.
      r[new ObjPropKey(ObjectTypeEnum.Schedule, PropertyIdEnum.ExceptionSchedule)] =
        new PropertyInfo(PropertyTypeEnum.ExceptionSchedule);

      // TrendLog
      r[new ObjPropKey(ObjectTypeEnum.TrendLog, PropertyIdEnum.Enable)] =
        new PropertyInfo(PropertyTypeEnum.Boolean);
      // TrendLog flags are Boolean and the buffer and record counters are Unsigned. No
      // PresentValue is registered for TrendLog.
      r[new ObjPropKey(ObjectTypeEnum.TrendLog, PropertyIdEnum.StopWhenFull)] =
        new PropertyInfo(PropertyTypeEnum.Boolean);
      r[new ObjPropKey(ObjectTypeEnum.TrendLog, PropertyIdEnum.BufferSize)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.TrendLog, PropertyIdEnum.RecordCount)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.TrendLog, PropertyIdEnum.TotalRecordCount)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);

      // LightingOutput
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.PresentValue)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      // TrackingValue shares the Real type with PresentValue. The fade time and priority are
      // Unsigned, while the ramp rate and step increment are Real.
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.RelinquishDefault)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.TrackingValue)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.BlinkWarnEnable)] =
        new PropertyInfo(PropertyTypeEnum.Boolean);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.EgressTime)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.EgressActive)] =
        new PropertyInfo(PropertyTypeEnum.Boolean);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.DefaultFadeTime)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.DefaultRampRate)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.DefaultStepIncrement)] =
        new PropertyInfo(PropertyTypeEnum.Real);
      r[new ObjPropKey(ObjectTypeEnum.LightingOutput, PropertyIdEnum.LightingCommandDefaultPriority)] =
        new PropertyInfo(PropertyTypeEnum.Unsigned);

      // LifeSafetyPoint
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyPoint, PropertyIdEnum.PresentValue)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyState);
      // PresentValue and TrackingValue share the life-safety state enum. Only that state type has
      // a GetDefaultValue case (Quiet); Mode, Silenced and OperationExpected fall through to "Not
      // supported".
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyPoint, PropertyIdEnum.Mode)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyMode);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyPoint, PropertyIdEnum.TrackingValue)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyState);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyPoint, PropertyIdEnum.Silenced)] =
        new PropertyInfo(PropertyTypeEnum.BacnetSilencedState);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyPoint, PropertyIdEnum.OperationExpected)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyOperation);

      // LifeSafetyZone
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyZone, PropertyIdEnum.PresentValue)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyState);
      // Same five mappings as LifeSafetyPoint, keyed by the zone object type.
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyZone, PropertyIdEnum.Mode)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyMode);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyZone, PropertyIdEnum.TrackingValue)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyState);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyZone, PropertyIdEnum.Silenced)] =
        new PropertyInfo(PropertyTypeEnum.BacnetSilencedState);
      r[new ObjPropKey(ObjectTypeEnum.LifeSafetyZone, PropertyIdEnum.OperationExpected)] =
        new PropertyInfo(PropertyTypeEnum.BacnetLifeSafetyOperation);

      // OctetStringValue
      var t = ObjectTypeEnum.OctetStringValue;
      // The local t is reused for the next three blocks. Each block reassigns it before
      // registering, so the order of those assignments matters.
      Register(r, t, PropertyIdEnum.PresentValue, PropertyTypeEnum.OctetString);
      Register(r, t, PropertyIdEnum.RelinquishDefault, PropertyTypeEnum.OctetString);
      Register(r, t, PropertyIdEnum.ReliabilityEvaluationInhibit, PropertyTypeEnum.Boolean);

      // TimeValue
      t = ObjectTypeEnum.TimeValue;
      // Time values map to OPC DateTime, and their default is a zero DateTime, which equals
      // DateTime.MinValue.
      Register(r, t, PropertyIdEnum.PresentValue, PropertyTypeEnum.Time);
      Register(r, t, PropertyIdEnum.RelinquishDefault, PropertyTypeEnum.Time);
      Register(r, t, PropertyIdEnum.ReliabilityEvaluationInhibit, PropertyTypeEnum.Boolean);

      // DateValue
      t = ObjectTypeEnum.DateValue;
      // Same pattern as TimeValue, with the Date parser. It also maps to OPC DateTime.
      Register(r, t, PropertyIdEnum.PresentValue, PropertyTypeEnum.Date);
      Register(r, t, PropertyIdEnum.RelinquishDefault, PropertyTypeEnum.Date);
      Register(r, t, PropertyIdEnum.ReliabilityEvaluationInhibit, PropertyTypeEnum.Boolean);

      // DateTimeValue
      t = ObjectTypeEnum.DateTimeValue;
      // This key was already seeded in the initializer with the same type. Register replaces that
      // entry, which is allowed because it writes through the indexer rather than Add.
      Register(r, t, PropertyIdEnum.PresentValue, PropertyTypeEnum.BacNetDateTime);
      Register(r, t, PropertyIdEnum.RelinquishDefault, PropertyTypeEnum.BacNetDateTime);
      Register(r, t, PropertyIdEnum.ReliabilityEvaluationInhibit, PropertyTypeEnum.Boolean);

      // The table is final from here. The constructor keeps the reference, and no shown method
      // modifies it afterwards.
      return r;
    }

    /// <summary>
    /// TryGetValue leaves i at the default of PropertyInfo when the pair is not registered. Callers
    /// get that default instead of an exception and must check it before reading ValueType.
    /// </summary>
    public PropertyInfo GetPropertyInfo(ObjectTypeEnum objectType, PropertyIdEnum propertyId)
    {
      PropertyInfo i;
      _propertiesInfo.TryGetValue(new ObjPropKey(objectType, propertyId), out i);
      return i;
    }

    /// <summary>
    /// Support needs both a registered pair and a parser for its value type. Example: (Device,
    /// Units) is found via the common loop and BacnetEngineeringUnits has a parser, so it returns
    /// true. (AnalogInput, Setpoint) is not registered, so it returns false before the parser
    /// check. With the current tables every registered type has a parser, so only unregistered
    /// pairs return false.
    /// </summary>
    public bool IsSupported(ObjectTypeEnum objectType, PropertyIdEnum propertyId)
    {
      var k = new ObjPropKey(objectType, propertyId);
      PropertyInfo propType;
      if (!_propertiesInfo.TryGetValue(k, out propType))
        return false;

      return _propertyParsers.ContainsKey(propType.ValueType);
    }

    /// <summary>
    /// The result is boxed, so its runtime type follows the case. Unsigned gives a boxed uint, and
    /// unboxing it with (int) would throw InvalidCastException; Integer gives a boxed int. Each
    /// byte-array case returns a new empty array per call. Types without a case, such as Polarity
    /// or WeeklySchedule, return a string, so callers cannot assume the value matches the requested
    /// type.
    /// </summary>
    public object GetDefaultValue(PropertyTypeEnum propType)
    {
      switch (propType)
      {
        case PropertyTypeEnum.Boolean:
          return false;
        case PropertyTypeEnum.Unsigned:
          return (uint) 0;
        case PropertyTypeEnum.Integer:
          return 0;
        case PropertyTypeEnum.Real:
          return 0.0F;
        case PropertyTypeEnum.Double:
          return 0.0D;
        case PropertyTypeEnum.OctetString:
          return new byte[0];
        case PropertyTypeEnum.CharacterString:
          return "";
        case PropertyTypeEnum.BitString:
          return new byte[0];
        case PropertyTypeEnum.Time:
          return new DateTime();
        case PropertyTypeEnum.Date:
          return new DateTime();
        case PropertyTypeEnum.BacNetDateTime:
          return new DateTime();
        case PropertyTypeEnum.BacNetBinaryPv:
          return BACnetBinaryPV.Inactive;
        case PropertyTypeEnum.BacnetLifeSafetyState:
          return LifeSafetyStateEnum.Quiet;
        case PropertyTypeEnum.BacnetReliability:
          return BacNetReliabilityEnum.NoFaultDetected;
        case PropertyTypeEnum.BacnetStatusFlags:
          return new byte[0];
        case PropertyTypeEnum.BacnetEventState:
          return BacNetEventStateEnum.Normal;
        case PropertyTypeEnum.BacnetEngineeringUnits:
          return BacNetEngineeringUnitsEnum.SquareMeters;
        // This case only leaves the switch, so BacnetPriorityArray ends at the same "Not
        // supported" string as unlisted types.
        case PropertyTypeEnum.BacnetPriorityArray:
          break;
        case PropertyTypeEnum.ObjectIdentifier:
          return new ObjectIdentifier(ObjectTypeEnum.Device, 0);
        case PropertyTypeEnum.ObjectType:
          return ObjectTypeEnum.Device;
        case PropertyTypeEnum.BacnetDeviceStatus:
          return DeviceStatus.Operational;
        case PropertyTypeEnum.SegmentationEnum:
          return SegmentationEnum.NoSegmentation;
      }
      // Reached for every type not returned above. It is an ordinary string and cannot be told
      // apart from a CharacterString value by type alone.
      return "Not supported";
    }

    #region ---  Singleton  ---

    private static SupportInformation _instance;

    /// <summary>
    /// The first read creates the instance and stores it in _instance, and later reads return that
    /// same object. Building it runs GetPropertiesInfo once.
    /// </summary>
    public static SupportInformation Instance
    {
      get { return _instance ?? (_instance = new SupportInformation()); }
    }

    #endregion

    /// <summary>
    /// Uses the indexer, so a type with no parser, such as BacnetPriorityArray, throws
    /// KeyNotFoundException. IsSupported checks parser availability for an (object type, property)
    /// pair before this is needed.
    /// </summary>
    public PropValueParserBase GetPropertyParser(PropertyTypeEnum propertyType)
    {
      return _propertyParsers[propertyType];
    }

    /// <summary>
    /// Returns the same Unsigned parser instance as GetPropertyParser(PropertyTypeEnum.Unsigned),
    /// so counts are decoded exactly like other unsigned values.
    /// </summary>
    public PropValueParserBase CountValueParser
    {
      get { return _propertyParsers[PropertyTypeEnum.Unsigned]; }
    }

    /// <summary>
    /// Returns false for the six unmapped types and leaves opcValueType at the enum's default.
    /// Callers should test the return value before using the out value.
    /// </summary>
    public bool GetOpcDataType(PropertyTypeEnum propertyType, out MOpcDtEnum opcValueType)
    {
      return OpcServerDataTypes.TryGetValue(propertyType, out opcValueType);
    }
  }
}
