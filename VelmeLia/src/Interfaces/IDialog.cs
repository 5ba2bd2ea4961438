/*
 * Declares a loading dialog that takes a title and message, and a Dimiss call.
 */
namespace VelmeLia.Interfaces
{
    public interface IDialog
    {
        void LoadingDialog(string title, string message);
        void Dimiss();
    }
}
