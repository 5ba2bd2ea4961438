/*
 * Declares a synchronous migration as a pair of Up and Down steps.
 */
using SQLite;

namespace VelmeLia.Core.Migrations
{
    public interface IMigrationBase
    {
        void Up();

        void Down();
    }
}
