/*
 * Declares GET and POST driven by HttpRequestOptions, each as an awaitable Task of T or with
 * success and error callbacks.
 */
using VelmeLia.Core.Models;
using System;
using System.Threading.Tasks;

namespace VelmeLia.Core.Interfaces
{
    public interface IHttpService
    {
        Task<T> Get<T>(HttpRequestOptions request);
        void Get<T>(HttpRequestOptions request, Action<T> success, Action<Exception> error);
        Task<T> Post<T>(HttpRequestOptions request);
        void Post<T>(HttpRequestOptions request, Action<T> success, Action<Exception> error);
    }
}
