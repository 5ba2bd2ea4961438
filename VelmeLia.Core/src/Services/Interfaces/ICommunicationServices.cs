/*
 * Builds an ICommunicationRequest for T, either from a given url or with no url.
 */
namespace VelmeLia.Core.Services.Interfaces
{
    public interface ICommunicationServices
    {
        ICommunicationRequest<T> Build<T>(string url);

        ICommunicationRequest<T> Build<T>();
    }
}
