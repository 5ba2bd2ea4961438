/*
 * Declares one parameterless OnAppearing callback for implementers.
 */
namespace VelmeLia.Interfaces
{
    public interface IShowHidePage
    {
        void OnAppearing();
    }
}
