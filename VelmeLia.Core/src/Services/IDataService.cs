/*
 * Declares an async lookup returning the list of Rota for one idVendedor.
 */
using VelmeLia.Core.Models.Databases;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public interface IDataService
    {
        Task<List<Rota>> GetRotaAsync(int idVendedor);
    }
}
