/*
 * Exposes CacheName plus async CachedData and synchronous ClearCache; IUpdateService.Run accepts
 * it and IPromocaoService extends it.
 */
using System.Threading.Tasks;

namespace VelmeLia.Core.Services.Interfaces
{
    public interface ICacheable
    {
        string CacheName { get; }
        Task CachedData();
        void ClearCache();
    }
}
