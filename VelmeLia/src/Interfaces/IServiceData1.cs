/*
 * Declares a generic list source with two awaitable list-returning calls and a synchronous list
 * replacement.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Interfaces
{
    public interface IServiceData1<T>
    {
         Task<List<T>> Get();
         Task<List<T>> UpdateDataLocal();
         void UpdateListData(List<T> listData);
    }
}
