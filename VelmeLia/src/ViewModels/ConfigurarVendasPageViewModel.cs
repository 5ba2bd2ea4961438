using System.Collections.Generic;
using Prism.Navigation;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// "Trocar Filial": the stored companies; the one picked becomes the session's company.
    /// </summary>
    public class ConfigurarVendasPageViewModel : ViewModelBase
    {
        private readonly EmpresaService _empresaService;
        private IList<Empresas> _empresas;
        private Empresas _empresaSelecionada;

        public IList<Empresas> Empresas
        {
            get => _empresas;
            set => SetProperty(ref _empresas, value);
        }

        /// <summary>
        /// A null selection, as the picker gives while its list changes, keeps the session's company.
        /// </summary>
        public Empresas EmpresaSelecionada
        {
            get => _empresaSelecionada;
            set
            {
                SetProperty(ref _empresaSelecionada, value);
                if (value != null)
                {
                    _empresaService.TrocarEmpresa(value);
                }
            }
        }

        public ConfigurarVendasPageViewModel(EmpresaService empresaService)
        {
            _empresaService = empresaService;
        }

        public override async void OnNavigatedTo(INavigationParameters parameters)
        {
            var empresas = await _empresaService.Get();
            Empresas = empresas;
            EmpresaSelecionada = empresas.Find(e => e.Id == AuthService.Empresa?.Id);
        }
    }
}
