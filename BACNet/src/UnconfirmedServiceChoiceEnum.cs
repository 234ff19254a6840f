namespace BACNet
{
    /// <summary>
    /// Unconfirmed service choice octet of an unconfirmed request.
    /// </summary>
    public enum UnconfirmedServiceChoiceEnum
    {
        IAm = 0,
        WhoIs = 8
    }
}
