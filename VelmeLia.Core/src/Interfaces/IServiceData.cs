/*
 * Adds async Get with optional IncludeAll, UpdateDataLocal and UpdateListData to ICrudData; T
 * needs a parameterless constructor.
 */
using VelmeLia.Core.Services.Interfaces;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Core.Interfaces
{
    public interface IServiceData<T> : ICrudData<T> where T : new ()
    {
        Task<List<T>> Get(bool IncludeAll = false);

        Task<List<T>> UpdateDataLocal();

        void UpdateListData(List<T> listData);
    }
}
