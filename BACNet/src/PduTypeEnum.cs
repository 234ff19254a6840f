namespace BACNet
{
    /// <summary>
    /// APDU type, the high four bits of the first APDU octet.
    /// </summary>
    public enum PduTypeEnum
    {
        ConfirmedRequest = 0,
        UnconfirmedRequest = 1,
        SimpleAck = 2,
        ComplexAck = 3,
        SegmentAck = 4,
        Error = 5,
        Reject = 6,
        Abort = 7
    }
}
