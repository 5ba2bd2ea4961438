/*
 * Base for the app's view models: it gives a bindable Title and empty virtual Prism navigation and
 * lifecycle hooks, so each page's view model overrides only the hooks it needs.
 */
using Prism.Mvvm;
using Prism.Navigation;
using System.Threading.Tasks;

namespace VelmeLia.ViewModels
{
    public class ViewModelBase : BindableBase, INavigationAware, INavigatedAware, IDestructible, IInitializeAsync, IInitialize
    {
        private string _title;

        /// <summary>
        /// Set only by the constructor that takes a navigation service; with the parameterless
        /// constructor it stays null.
        /// </summary>
        protected INavigationService NavigationService { get; private set; }

        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }

        public ViewModelBase()
        {
        }

        public ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public virtual void Destroy()
        {
        }

        public virtual void OnNavigatedFrom(INavigationParameters parameters)
        {
        }

        public virtual void OnNavigatedTo(INavigationParameters parameters)
        {
        }

        public virtual async Task InitializeAsync(INavigationParameters parameters)
        {
        }

        public virtual void Initialize(INavigationParameters parameters)
        {
        }
    }
}
