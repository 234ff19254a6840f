/*
 * Accepted APDU length limits as codes 0 through 5, smallest first.
 */
namespace BACNet
{
    public enum MaxApduLengthAccepted
    {
        UpTo50 =0,
        UpTo128 = 1,
        UpTo206 = 2,
        UpTo480 = 3,
        UpTo1024 = 4,
        UpTo1476 = 5,
    }
}
