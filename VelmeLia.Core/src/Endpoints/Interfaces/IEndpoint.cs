/*
 * Generic contract for listing, getting by id and creating items of type T, where Create takes no
 * arguments.
 */
using System.Threading.Tasks;
using System.Collections.Generic;

namespace VelmeLia.Core.Endpoints.Interfaces
{
    public interface IEndpoint<T>
    {
        Task<IEnumerable<T>> List();

        Task<T> Get(int id);

        Task<IEnumerable<T>> Create();
    }
}
