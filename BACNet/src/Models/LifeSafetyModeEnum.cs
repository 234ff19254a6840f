namespace BACNet.Models
{
    /// <summary>
    /// Mode of a life safety point or zone.
    /// </summary>
    public enum LifeSafetyModeEnum
    {
        Off = 0,
        On = 1,
        Test = 2,
        Manned = 3,
        Unmanned = 4,
        Armed = 5,
        Disarmed = 6,
        Prearmed = 7,
        Slow = 8,
        Fast = 9,
        Disconnected = 10,
        Enabled = 11,
        Disabled = 12,
        AutomaticReleaseDisabled = 13,
        Default = 14
    }
}
