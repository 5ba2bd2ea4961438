/*
 * Declares a generic fetch by path that returns a T directly, not a Task.
 */
namespace VelmeLia.Interfaces
{
    public interface IHttpClient
    {
        T GetAync<T>(string path);
    }
}
