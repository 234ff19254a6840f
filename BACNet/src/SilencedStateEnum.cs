/*
 * Silenced states with explicit codes 0 to 3, Unsilenced first.
 */
namespace BACNet
{
    public enum SilencedStateEnum
    {
        Unsilenced = 0,
        AudibleSilenced = 1,
        VisibleSilenced = 2,
        AllSilenced = 3
    }
}
