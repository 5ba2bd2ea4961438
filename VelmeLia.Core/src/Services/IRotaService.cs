/*
 * Declares one async operation, UpdateFromWeb, keyed by idVendedor; callers await its Task.
 */
using VelmeLia.Core.Models.Databases;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public interface IRotaService
    {
        Task UpdateFromWeb(int idVendedor);
    }
}
