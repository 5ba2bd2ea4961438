/*
 * Call takes an async function of T and returns a Task of that function's result type U.
 */
using System;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services.Interfaces
{
    public interface ICommunicationRequest<T>
    {
        Task<U> Call<U>(Func<T, Task<U>> apiAction);
    }
}
