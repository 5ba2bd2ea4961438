/*
 * Async form of the migration contract: Up and Down each return a Task to await.
 */
using System.Threading.Tasks;

namespace VelmeLia.Core.Migrations
{
    public interface IMigrationBaseAsync
    {
        Task Up();

        Task Down();
    }
}
