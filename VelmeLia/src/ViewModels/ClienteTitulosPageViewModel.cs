/*
 * Holds the titles passed under the "data" navigation parameter and exposes them as a bindable
 * list. The list is set once, when the page is initialized.
 */
using System.Collections.Generic;
using Prism.Navigation;
using VelmeLia.Database.Collections;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// A client's open titles, handed over as "data".
    /// </summary>
    public class ClienteTitulosPageViewModel : ViewModelBase
    {
        private List<Titulos> _titulos;

        public List<Titulos> Titulos { get => _titulos; set => SetProperty(ref _titulos, value); }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);
            Titulos = parameters.GetValue<List<Titulos>>("data");
        }
    }
}
