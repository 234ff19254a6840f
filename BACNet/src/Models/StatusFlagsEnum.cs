/*
 * Status flags numbered 0 to 3, from InAlarm through OutOfService.
 */
namespace BACNet.Models
{
    public enum StatusFlagsEnum
    {
        InAlarm =0,
        Fault = 1,
        Overridden=2,
        OutOfService=3
    }
}
