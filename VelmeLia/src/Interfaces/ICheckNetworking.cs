/*
 * Defines an online or offline status and a single query that returns it.
 */
namespace VelmeLia.Interfaces
{
    public enum NetworkingStatus
    {
        Online, Offline
    }

    public interface ICheckNetworking 
    {
        NetworkingStatus GetStatus();
    }
}
