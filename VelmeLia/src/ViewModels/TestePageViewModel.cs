/*
 * Empty bindable view model with no state or behavior of its own.
 */
using Prism.Mvvm;

namespace VelmeLia.ViewModels
{
    public class TestePageViewModel : BindableBase
    {
        public TestePageViewModel()
        {
        }
    }
}
