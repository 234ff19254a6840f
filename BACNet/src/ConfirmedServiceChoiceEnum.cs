namespace BACNet
{
    /// <summary>
    /// Confirmed service choice octet of a request, ack or error.
    /// </summary>
    public enum ConfirmedServiceChoiceEnum
    {
        ReadProperty = 12,
        ReadPropertyMultiple = 14,
        WriteProperty = 15
    }
}
