/*
 * Backs the new-client form, where each field is a bound property. The CNPJ and CEP lookups
 * overwrite fields from their answers and then match the returned city name against the stored
 * cities, while the city picker selects a stored city by its id. The chosen city is kept in
 * _cidade and changed only through SelecionaCidade, which also refreshes NomeCidade. Salvar builds
 * a Clientes from the fields and that city, stores it and goes back, and lookup failures are shown
 * in dialogs.
 */
using System;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using Prism.Navigation;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Services;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    /// <summary>
    /// New client form: the CNPJ and CEP lookups fill it, the city comes from the stored cities,
    /// and the client is saved locally as new, to be sent by the sync.
    /// </summary>
    public class CadastroClientePageViewModel : ViewModelBase
    {
        private ClientesService _clientesService;
        private CidadesServices _cidadesServices;
        private ConsultaCepService _consultaCepService;
        private PesquisaService _pesquisaService;
        private IUserDialogs _dialogs;
        /// <summary>
        /// This is null until a city is chosen or matched, and while it is null NomeCidade shows
        /// the prompt.
        /// </summary>
        private Cidades _cidade;

        private string _nomeEmpresa;
        private string _nomeFantasia;
        /// <summary>
        /// "0" makes a new form start as a legal entity, with the state-registration placeholder.
        /// </summary>
        private string _tipo = "0";
        private string _ieRg;
        private string _cpfCnpj;
        private string _cep;
        private string _endereco;
        private string _numero;
        private string _bairro;
        private string _telefone;
        private string _email;
        private string _comentarios;

        public ICommand BuscarCnpjCommand { get; }
        public ICommand BuscarCepCommand { get; }
        public ICommand ListaCidadesCommand { get; }
        public ICommand SalvarCommand { get; }

        public string NomeEmpresa { get => _nomeEmpresa; set => SetProperty(ref _nomeEmpresa, value); }
        public string NomeFantasia { get => _nomeFantasia; set => SetProperty(ref _nomeFantasia, value); }
        public string IeRg { get => _ieRg; set => SetProperty(ref _ieRg, value); }
        public string CpfCnpj { get => _cpfCnpj; set => SetProperty(ref _cpfCnpj, value); }
        public string Cep { get => _cep; set => SetProperty(ref _cep, value); }
        public string Endereco { get => _endereco; set => SetProperty(ref _endereco, value); }
        public string Numero { get => _numero; set => SetProperty(ref _numero, value); }
        public string Bairro { get => _bairro; set => SetProperty(ref _bairro, value); }
        public string Telefone { get => _telefone; set => SetProperty(ref _telefone, value); }
        public string Email { get => _email; set => SetProperty(ref _email, value); }
        public string Comentarios { get => _comentarios; set => SetProperty(ref _comentarios, value); }

        /// <summary>
        /// "0" legal entity (CNPJ, state registration), "1" person (CPF, RG).
        /// </summary>
        public string Tipo
        {
            get => _tipo;
            set
            {
                // IsCpf and PlaceholderIeRg are derived from Tipo, so their change notices are
                // raised here; SetProperty only announces Tipo itself.
                SetProperty(ref _tipo, value);
                RaisePropertyChanged(nameof(IsCpf));
                RaisePropertyChanged(nameof(PlaceholderIeRg));
            }
        }

        /// <summary>
        /// Any value other than "1", null included, counts as a legal entity.
        /// </summary>
        public bool IsCpf => Tipo == "1";
        public string PlaceholderIeRg => IsCpf ? "RG" : "Inscrição Estadual";
        public string NomeCidade => _cidade?.Nome ?? "Selecione a cidade";
        /// <summary>
        /// Read from AuthService.Empresa on each access, and no change notice is raised for it.
        /// </summary>
        public bool PermiteNovosClientes => AuthService.Empresa.ExibeAddNovoCliente;

        public CadastroClientePageViewModel(
            INavigationService navigationService,
            ClientesService clientesService,
            CidadesServices cidadesServices,
            ConsultaCepService consultaCepService,
            PesquisaService pesquisaService,
            IUserDialogs dialogs) : base(navigationService)
        {
            _clientesService = clientesService;
            _cidadesServices = cidadesServices;
            _consultaCepService = consultaCepService;
            _pesquisaService = pesquisaService;
            _dialogs = dialogs;

            BuscarCnpjCommand = new Command(BuscarCnpj);
            BuscarCepCommand = new Command(BuscarCep);
            ListaCidadesCommand = new Command(ListaCidades);
            SalvarCommand = new Command(Salvar);
        }

        private void SelecionaCidade(Cidades cidade)
        {
            _cidade = cidade;
            RaisePropertyChanged(nameof(NomeCidade));
        }

        /// <summary>
        /// The lookups name the city; it is matched, ignoring case, against the stored cities.
        /// </summary>
        private void SelecionaCidade(string nome)
        {
            // FirstOrDefault gives null when nothing matches, which clears any city chosen before;
            // for example, "SAO PAULO" against a stored "São Paulo" differs by the accent, so the
            // prompt is shown again.
            SelecionaCidade(_cidadesServices.List().FirstOrDefault(c => string.Equals(c.Nome, nome, StringComparison.OrdinalIgnoreCase)));
        }

        private async void BuscarCnpj()
        {
            try
            {
                _dialogs.ShowLoading("Buscando CNPJ");
                var cnpj = await _clientesService.ConsultaCNPJ(CpfCnpj);
                // The loading dialog is closed before any alert; the catch closes it as well,
                // because a throwing lookup skips this line.
                _dialogs.HideLoading();

                // The lookup answers an unknown or invalid CNPJ with status "ERROR" and a message.
                if (cnpj.Status != "OK")
                {
                    // Returning here leaves every field as it was.
                    await _dialogs.AlertAsync(cnpj.Message);
                    return;
                }

                NomeEmpresa = cnpj.Nome;
                NomeFantasia = cnpj.Fantasia;
                Endereco = cnpj.Logradouro;
                Numero = cnpj.Numero;
                Bairro = cnpj.Bairro;
                // The CNPJ lookup writes the CEP as "22.040-002"; the CEP lookup and the mask use "22040-002".
                Cep = cnpj.Cep?.Replace(".", "");
                Telefone = cnpj.Telefone;
                Email = cnpj.Email;
                // A municipality with no stored match clears the city, which leaves it to the
                // picker.
                SelecionaCidade(cnpj.Municipio);
            }
            catch (Exception e)
            {
                _dialogs.HideLoading();
                await _dialogs.AlertAsync(e.Message);
            }
        }

        private async void BuscarCep()
        {
            try
            {
                _dialogs.ShowLoading("Buscando CEP");
                // The CEP goes out as it was typed, or as the CNPJ lookup filled it in.
                var cep = await _consultaCepService.Get(Cep);
                _dialogs.HideLoading();

                Endereco = cep.Endereco;
                Bairro = cep.Bairro;
                // Only the address, district and city are replaced, and the number and the other
                // fields stay.
                SelecionaCidade(cep.Cidade);
            }
            catch (BadHttpResponseException)
            {
                // An unknown or malformed CEP is answered with an HTTP error.
                _dialogs.HideLoading();
                await _dialogs.AlertAsync("CEP não encontrado");
            }
            catch (Exception e)
            {
                _dialogs.HideLoading();
                await _dialogs.AlertAsync(e.Message);
            }
        }

        private async void ListaCidades()
        {
            // The keys are the city ids boxed as object and the values are the names shown, sorted
            // by name; a repeated id would make ToDictionary throw ArgumentException.
            var cidades = _cidadesServices.List().OrderBy(c => c.Nome).ToDictionary(c => (object)c.Id, c => c.Nome);
            var id = await _pesquisaService.AbrirPesquisa<int>(cidades);
            // The returned id is looked up again to get the full Cidades record.
            SelecionaCidade(_cidadesServices.Get(id));
        }

        private async void Salvar()
        {
            // "1" (person) saves as Tipo "F" and any other value as "J"; with no city chosen, an
            // empty Cidades is stored and NomeCidade stays null.
            var cliente = new Clientes
            {
                Nome = NomeEmpresa,
                Fantasia = NomeFantasia,
                Tipo = IsCpf ? "F" : "J",
                Cnpj = CpfCnpj,
                Inscricao = IeRg,
                Cep = Cep,
                Endereco = Endereco,
                Numero = Numero,
                Bairro = Bairro,
                Cidade = _cidade ?? new Cidades(),
                NomeCidade = _cidade?.Nome,
                Telefone = Telefone,
                Email = Email,
                Comentarios = Comentarios,
                IsAtivo = true
            };

            _clientesService.Create(cliente);
            await _dialogs.AlertAsync("Cliente cadastrado com sucesso");
            // The page goes back only after the user closes the alert.
            await NavigationService.GoBackAsync();
        }
    }
}
