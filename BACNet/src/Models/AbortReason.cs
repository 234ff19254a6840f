namespace BACNet.Models
{
    /// <summary>
    /// Reason octet of an Abort PDU.
    /// </summary>
    public enum AbortReason
    {
        Other = 0,
        TsmTimeout = 10
    }
}
