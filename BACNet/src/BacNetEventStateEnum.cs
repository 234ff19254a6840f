/*
 * Event states numbered implicitly, from Normal as 0 to LifeSafetyAlarm as 5.
 */
namespace BACNet
{
    public enum BacNetEventStateEnum
    {
        Normal,
        Fault,
        Offnormal,
        HighLimit,
        LowLimit,
        LifeSafetyAlarm
    }
}
