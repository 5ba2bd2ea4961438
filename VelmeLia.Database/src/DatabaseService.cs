/*
 * Empty class holding no state, with only a parameterless constructor.
 */
namespace VelmeLia.Database
{
    public class DatabaseService
    {
        public DatabaseService()
        {
        }
    }
}
