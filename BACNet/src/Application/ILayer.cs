/*
 * Exposes one server-side and one client-side user through read-only properties.
 */
namespace BACNet.Application
{
    public interface ILayer
    {
        IServerUser ServerUser { get; }
        IClientUser ClientUser { get; }

    }
}
