/*
 * Run accepts any ICacheable, such as IPromocaoService, and returns a Task to await.
 */
using System.Threading.Tasks;

namespace VelmeLia.Core.Services.Interfaces
{
    public interface IUpdateService
    {
        Task Run(ICacheable cacheable);
    }
}
