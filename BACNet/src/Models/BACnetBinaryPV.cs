/*
 * Two-state present value, with Inactive as 0 and Active as 1.
 */
namespace BACNet.Models
{
    public enum BACnetBinaryPV
    {
        Inactive=0,
        Active=1
    }
}
