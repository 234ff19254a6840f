/*
 * Four message priority levels with implicit values 0 through 3, in declaration order.
 */
namespace BACNet.Network
{
    public enum PriorityEnum
    {
        NormalMessage, 
        UrgentMessage, 
        CriticalEquipmentMessage, 
        LifeSafetyMessage
    }
}
