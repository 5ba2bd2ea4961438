/*
 * Lets shared code ask the platform to exit the application.
 */
namespace VelmeLia.Interfaces
{
    public interface IApplicationUtils
    {
        void ExitApplication();
    }
}
