/*
 * Names the 41 bit positions, 0 through 40 with no gaps, of a device's supported-services bit
 * string.
 */
namespace BACNet.Models
{
    /// <summary>
    /// Bit positions of Protocol_Services_Supported, numbered 0..40 without gaps like the bit string.
    /// </summary>
    public enum ServicesEnum
    {
        /// <summary>
        /// Each value is a bit index, so renumbering one member changes which service a set bit
        /// stands for.
        /// </summary>
        AcknowledgeAlarm = 0,
        ConfirmedCovNotification = 1,
        ConfirmedEventNotification = 2,
        GetAlarmSummary = 3,
        GetEnrollmentSummary = 4,
        SubscribeCov = 5,
        AtomicReadFile = 6,
        AtomicWriteFile = 7,
        AddListElement = 8,
        RemoveListElement = 9,
        CreateObject = 10,
        DeleteObject = 11,
        /// <summary>
        /// ReadProperty, ReadPropertyMultiple and WriteProperty carry 12, 14 and 15, the same
        /// numbers as in ConfirmedServiceChoiceEnum.
        /// </summary>
        ReadProperty = 12,
        ReadPropertyConditional = 13,
        ReadPropertyMultiple = 14,
        WriteProperty = 15,
        WritePropertyMultiple = 16,
        DeviceCommunicationControl = 17,
        ConfirmedPrivateTransfer = 18,
        ConfirmedTextMessage = 19,
        ReinitializeDevice = 20,
        VtOpen = 21,
        VtClose = 22,
        VtData = 23,
        Authenticate = 24,
        RequestKey = 25,
        /// <summary>
        /// IAm and WhoIs here are bit positions 26 and 34, not the choice octets 0 and 8 of
        /// UnconfirmedServiceChoiceEnum.
        /// </summary>
        IAm = 26,
        IHave = 27,
        UnconfirmedCovNotification = 28,
        UnconfirmedEventNotification = 29,
        UnconfirmedPrivateTransfer = 30,
        UnconfirmedTextMessage = 31,
        TimeSynchronization = 32,
        WhoHas = 33,
        WhoIs = 34,
        ReadRange = 35,
        UtcTimeSynchronization = 36,
        LifeSafetyOperation = 37,
        SubscribeCovProperty = 38,
        GetEventInformation = 39,
        WriteGroup = 40
    }
}
