/*
 * Declares synchronous OnStart and OnFinish alongside two awaitable steps, OnSync and OnExec.
 */
using System.Threading.Tasks;

namespace VelmeLia.Interfaces
{
    public interface ISync
    {
        void OnStart();
        Task OnSync();
        Task OnExec();
        void OnFinish();
    }
}
