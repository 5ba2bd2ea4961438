/*
 * Base for migrations that stores the version number, which is set once by the constructor.
 */
namespace VelmeLia.Core.Migrations
{
    public class MigrationBase
    {
        public int Version { get; private set; }

        public MigrationBase(int version)
        {
            Version = version;
        }
    }
}
