/*
 * Names reject reasons 0 through 9 with no gaps, so a received reason above 9 has no named member.
 */
namespace BACNet
{
    /// <summary>
    /// Reason octet of a Reject PDU.
    /// </summary>
    public enum RejectReasonEnum
    {
        Other = 0,
        BufferOverflow = 1,
        InconsistentParameters = 2,
        InvalidParameterDataType = 3,
        InvalidTag = 4,
        MissingRequiredParameter = 5,
        ParameterOutOfRange = 6,
        TooManyArguments = 7,
        UndefinedEnumeration = 8,
        UnrecognizedService = 9
    }
}
