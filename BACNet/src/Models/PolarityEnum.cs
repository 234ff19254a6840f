/*
 * Polarity choice, with Normal as 0 and Reverse as 1.
 */
namespace BACNet.Models
{
    public enum PolarityEnum
    {
        Normal=0,
        Reverse=1
    }
}
