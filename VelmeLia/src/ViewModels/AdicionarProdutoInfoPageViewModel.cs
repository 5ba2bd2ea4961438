/*
 * Backs a page where the user sets the quantity, price table, discount and surcharge of one order
 * item, then adds it to the order or cancels. Initialize takes the item, finds the logged-in
 * company's price row, fills the price picker and, for an item that already has a total, reloads
 * its saved values. Changing the price, quantity, discount or surcharge reruns CalculaPreco,
 * CalcularValor, AplicaDesconto and AplicaAcrescimo, which keep the box price in
 * _precoUnitariototal and the line total in Total. Adicionar checks company limits, writes the
 * values back to the item, hands it to PedidosService and returns it to the previous page.
 */
using Prism.Commands;
using Prism.Navigation;
using Prism.Services;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Models;
using System;
using System.Collections.Generic;
using System.Windows.Input;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class AdicionarProdutoInfoPageViewModel : ViewModelBase
    {
        private IPageDialogService _pageDialogService;

        /// <summary>
        /// Price of one box (per-unit price times QtdCaixa); AplicaQuantidade multiplies it by
        /// Quantidade, and Validate checks its range.
        /// </summary>
        private double _precoUnitariototal;
        /// <summary>
        /// One-shot flag: when set, the next TrocaPreco keeps the current Preco instead of copying
        /// the picker's price, then clears itself.
        /// </summary>
        private bool _naoTrocarPreco;
        /// <summary>
        /// Per-unit price, stored whether or not the unit price is shown; AplicarAlterações
        /// multiplies it back by QtdCaixa.
        /// </summary>
        double _precoUnitarioDecimal;

        private PedidosService _pedidosService;
        private Itens _item;
        private List<PickerItemPreco> _precos;
        private PickerItemPreco _precoSelecionado;
        private double _preco;
        private double _precoUnitario;
        private int _quantidade = 1;
        private double _total;
        private List<string> _tiposDesconto;
        private string _tipoDescontoNome;
        private double _desconto;
        private string _tipoAcrescimoNome;
        private double _acrescimo;

        private Precos _precoFilial;

        private ItemService _itemService;

        public ICommand MinusCommand { get; }
        public ICommand PlusCommand { get; }
        public ICommand CalculaPrecoCommand { get; }
        public ICommand AdicionarCommand { get; }
        public ICommand BackCommand { get; }
        public ICommand ImageZoomCommand { get; }

        /// <summary>
        /// Both flags read the logged-in company from AuthService each time they are read.
        /// </summary>
        public bool ExibirSaldo => AuthService.Empresa.ExibeEstoque;
        public bool ExibirPrecoUnidade => AuthService.Empresa.ExibePrecoUnidade;

        public Itens Item
        {
            get => _item;
            set => SetProperty(ref _item, value);
        }

        public List<PickerItemPreco> Precos { get => _precos; set => SetProperty(ref _precos, value); }
        /// <summary>
        /// Selecting a price does not change Preco by itself; only CalculaPrecoCommand copies it,
        /// through TrocaPreco.
        /// </summary>
        public PickerItemPreco PrecoSelecionado
        {
            get => _precoSelecionado;
            set
            {
                SetProperty(ref _precoSelecionado, value);
            }
        }

        public double Preco
        {
            get => _preco;
            set
            {
                SetProperty(ref _preco, value);
                // Preco is a box price; CalculaPreco divides it into PrecoUnitario, whose setter
                // recalculates Total.
                CalculaPreco();
            }
        }
        public double PrecoUnitario
        {
            get => _precoUnitario;
            set
            {
                // The view is notified only when the company shows the unit price; otherwise the
                // value is stored silently, but the per-unit field and the total are updated
                // either way.
                if (AuthService.Empresa.ExibePrecoUnidade)
                    SetProperty(ref _precoUnitario, value);
                else
                    _precoUnitario = value;

                _precoUnitarioDecimal = value;
                CalcularValor();
            }

        }

        public int Quantidade
        {
            get => _quantidade;
            set
            {
                SetProperty(ref _quantidade, value);
                // The discount and surcharge are applied again to the new quantity's total.
                AplicaDesconto();
            }
        }

        public double Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public List<string> TiposDesconto
        {
            get => _tiposDesconto;
            set => SetProperty(ref _tiposDesconto, value);
        }

        public string TipoDescontoNome
        {
            get => _tipoDescontoNome;
            set
            {
                SetProperty(ref _tipoDescontoNome, value);
                // Every discount or surcharge change rebuilds Total from the box price, so
                // adjustments never stack on an earlier result.
                AplicaDesconto();
            }
        }

        public double Desconto
        {
            get => _desconto;
            set
            {
                SetProperty(ref _desconto, value);
                AplicaDesconto();
            }
        }

        public string TipoAcrescimoNome
        {
            get => _tipoAcrescimoNome;
            set
            {
                SetProperty(ref _tipoAcrescimoNome, value);
                AplicaDesconto();
            }
        }

        public double Acrescimo
        {
            get => _acrescimo;
            set
            {
                SetProperty(ref _acrescimo, value);
                AplicaDesconto();
            }
        }

        public Precos PrecoFilial { get => _precoFilial; set => SetProperty(ref _precoFilial, value); }

        public AdicionarProdutoInfoPageViewModel(
            INavigationService navigationService,
            IPageDialogService pageDialogService,
            PedidosService pedidosService) : base(navigationService)
        {
            _pageDialogService = pageDialogService;

            PlusCommand = new Command(Plus);
            // DelegateCommand re-evaluates CanMinus whenever Quantidade changes, so minus disables
            // at 1; Plus has no upper bound.
            MinusCommand = new DelegateCommand(Minus, CanMinus).ObservesProperty(() => Quantidade);
            CalculaPrecoCommand = new Command(CalculaPrecoPicker);
            ImageZoomCommand = new Command(ImageZoom);
            AdicionarCommand = new Command(Adicionar);
            BackCommand = new Command(Back);

            _pedidosService = pedidosService;
        }

        private async void Back()
        {
            var parametros = new NavigationParameters();
            // A cancel returns only "modo" = "cancelar", while Adicionar returns the item under
            // "item".
            parametros.Add("modo", "cancelar");
            await NavigationService.GoBackAsync(parametros);
        }

        void CalculaPrecoPicker()
        {
            if (PrecoSelecionado != null)
                TrocaPreco();
        }

        bool Validate()
        {
            if (PrecoSelecionado != null)
            {
                // Limits are based on the picker's price, not an edited Preco. E.g. price 24,
                // Quantidade 3, DescontoMaximo 10: 72 − 7.2 gives a floor of 64.8; with
                // AcrescimoMaximo 5 the ceiling is 72 + 3.6 = 75.6.
                double porcentagemVendedor = PrecoSelecionado.Preco * Quantidade * AuthService.Empresa.DescontoMaximo / 100;
                double precoLimiteVendedor = PrecoSelecionado.Preco * Quantidade - porcentagemVendedor;

                double porcentagemVendedorSuper = PrecoSelecionado.Preco * Quantidade * AuthService.Empresa.AcrescimoMaximo / 100;
                double precoLimiteVendedorSuperior = PrecoSelecionado.Preco * Quantidade + porcentagemVendedorSuper;

                // Checks run in order and stop at the first failure, each showing an alert and
                // returning false: quantity, box price within (0, 999999.99], active product, then
                // the discount floor or surcharge ceiling when the company enables them.
                if (Quantidade <= 0)
                {
                    _pageDialogService.DisplayAlertAsync("Erro", "A quantidade do item não pode ser 0", "Fechar");
                    return false;
                }

                if (_precoUnitariototal <= 0 || _precoUnitariototal > 999999.99)
                {
                    _pageDialogService.DisplayAlertAsync("Erro", "O preço do item não pode ser 0", "Fechar");
                    return false;
                }

                if (Item.Produto.IsAtivo == false)
                {
                    _pageDialogService.DisplayAlertAsync("Erro", "Esse produto está inativo", "Fechar");
                    return false;
                }

                // Because of else-if, the surcharge ceiling is checked only when the total is not
                // below the floor.
                if (AuthService.Empresa.ValidaMaximoDesconto && (Total < precoLimiteVendedor))
                {
                    _pageDialogService.DisplayAlertAsync("Erro", $"O desconto desse item está abaixo do permitido de {AuthService.Empresa.DescontoMaximo}%", "Fechar");
                    return false;
                }
                else if (AuthService.Empresa.ValidaMaximoAcrescimo && (Total > precoLimiteVendedorSuperior))
                {
                    _pageDialogService.DisplayAlertAsync("Erro", $"O acréscimo desse item está acima do permitido de {AuthService.Empresa.AcrescimoMaximo}%", "Fechar");
                    return false;
                }

                return true;
            }
            else
            {
                _pageDialogService.DisplayAlertAsync("Erro", "Tabela de preço não iniciada", "Fechar");
                return false;
            }
        }

        async void Adicionar()
        {
            if (Validate())
            {
                // Values are written back only after validation passes, and the item goes to
                // PedidosService before the page closes.
                AplicarAlterações();
                var parametros = new NavigationParameters();
                parametros.Add("item", Item);
                await NavigationService.GoBackAsync(parametros);
            }
        }

        void AplicarAlterações()
        {
            Item.Quantidade = Quantidade;

            // Any type other than "Porcentagem" is saved as an amount. The amount is cleared first,
            // since a reload takes a saved amount over the percentage.
            Item.ValorDesconto = 0;
            Item.ValorAcrescimo = 0;
            if (TipoDescontoNome == "Porcentagem")
                Item.PercDesconto = Desconto;
            else
                Item.ValorDesconto = Desconto;

            if (TipoAcrescimoNome == "Porcentagem")
                Item.PercAcrescimo = Acrescimo;
            else
                Item.ValorAcrescimo = Acrescimo;

            // Saved as the box price, which CarregaInformaçõesItem later loads into Preco;
            // ValorOriginal keeps the picker price so CarregaPrecos can reselect it.
            Item.ValorUnitario = _precoUnitarioDecimal * Item.Produto.QtdCaixa;
            Item.ValorTotal = Total;
            Item.ValorOriginal = PrecoSelecionado.Preco;
            _pedidosService.AdicionarItem(Item);
        }

        async void ImageZoom(object imageUrl)
        {
            var parametros = new NavigationParameters();
            parametros.Add("image", imageUrl);
            await NavigationService.NavigateAsync("ProdutoImageZoomPage", parametros);
        }

        bool CanMinus() => Quantidade > 1;

        void Plus() => Quantidade++;
        void Minus() => Quantidade--;

        void CalculaPreco()
        {
            double qtd = Item.Produto.QtdCaixa;
            // Example: Preco 24 with QtdCaixa 12 gives PrecoUnitario 2; CalculaPrecoUnitario then
            // rebuilds a box price of 24.
            PrecoUnitario = Preco / qtd;
        }

        void TrocaPreco()
        {
            // Skipped once after a saved item is loaded, so its saved price is not replaced by the
            // picker's.
            if (PrecoSelecionado != null && !_naoTrocarPreco)
                Preco = PrecoSelecionado.Preco;

            _naoTrocarPreco = false;
        }

        void CalcularValor()
        {
            CalculaPrecoUnitario();
            AplicaDesconto();
        }

        void CalculaPrecoUnitario()
        {
            if (Item != null)
            {
                var qtd = Item.Produto.QtdCaixa;
                var total = _precoUnitarioDecimal * qtd;
                _precoUnitariototal = total;
            }
        }

        void AplicaQuantidade()
        {
            var total = _precoUnitariototal * Quantidade;
            Total = total;
        }

        void AplicaDesconto()
        {
            AplicaQuantidade();
            CalculaPrecoUnitario();
            double descontoAplicar;
            // Only "Valor" is an amount; "Porcentagem", null or any other name takes a percentage
            // of Total. Example: box 24, Quantidade 3 gives 72; a 10% discount leaves 64.8, and a
            // "Valor" surcharge of 5 then makes 69.8.
            if (TipoDescontoNome == "Valor")
                descontoAplicar = Desconto;
            else
                descontoAplicar = Desconto * Total / 100;
            Total -= descontoAplicar;

            AplicaAcrescimo();
        }

        void AplicaAcrescimo()
        {

            double acrescimoAplicar;
            if (TipoAcrescimoNome == "Valor")
                acrescimoAplicar = Acrescimo;
            else
                acrescimoAplicar = Acrescimo * Total / 100;
            Total += acrescimoAplicar;
        }

        public override void Initialize(INavigationParameters parameters)
        {
            // Only an Itens passed as "produto" is accepted; anything else leaves Item unset. The
            // price tables, and a saved item's values, are loaded once the item is known.
            if (parameters["produto"] != null && parameters["produto"] is Itens)
            {
                var produto = (Itens)parameters["produto"];

                Item = produto;
                // Picks the price row whose company matches the logged-in one; CarregaPrecos reads
                // all four tables from it.
                PrecoFilial = produto.Produto.Precos.Find(i => i.Empresa.Id == AuthService.Empresa.Id);
                InicializaDados();
            }
        }

        void CarregaInformaçõesItem()
        {
            // Makes the next TrocaPreco keep the saved price instead of the picker's.
            _naoTrocarPreco = true;
            _precoUnitariototal = Item.ValorUnitario;
            Preco = Item.ValorUnitario;
            Quantidade = int.Parse(Item.Quantidade.ToString());

            // A saved amount takes precedence over a percentage, matching how AplicarAlterações
            // stores a "Valor" type.
            if (Item.ValorDesconto > 0)
            {
                TipoDescontoNome = "Valor";
                Desconto = Item.ValorDesconto;
            }
            else
            {
                TipoDescontoNome = "Porcentagem";
                Desconto = Item.PercDesconto;
            }

            if (Item.ValorAcrescimo > 0)
            {
                TipoAcrescimoNome = "Valor";
                Acrescimo = Item.ValorAcrescimo;
            }
            else
            {
                TipoAcrescimoNome = "Porcentagem";
                Acrescimo = Item.PercAcrescimo;
            }

            // Each setter above recomputed Total as it ran; this replaces that result with the
            // stored total.
            Total = Item.ValorTotal;
        }
        void InicializaDados()
        {
            CarregaTiposDesconto();
            CarregaPrecos();

            // A nonzero ValorTotal marks an item being edited rather than newly added.
            if (Item.ValorTotal != 0)
                CarregaInformaçõesItem();
        }

        public void CarregaTiposDesconto()
        {
            TiposDesconto = new List<string>();
            TiposDesconto.Add("Porcentagem");
            TiposDesconto.Add("Valor");
            // Both types default to percentage; each setter reruns AplicaDesconto.
            TipoDescontoNome = "Porcentagem";
            TipoAcrescimoNome = "Porcentagem";
        }

        void CarregaPrecos()
        {
            List<PickerItemPreco> precos = new List<PickerItemPreco>();

            // {0:C} formats each price as currency in the current culture.
            precos.Add(new PickerItemPreco($"Venda - { string.Format("{0:C}", PrecoFilial.PrecoVenda)}", PrecoFilial.PrecoVenda));
            precos.Add(new PickerItemPreco($"Tabela A - { string.Format("{0:C}", PrecoFilial.TabelaA) }", PrecoFilial.TabelaA));
            precos.Add(new PickerItemPreco($"Tabela B - { string.Format("{0:C}", PrecoFilial.TabelaB) }", PrecoFilial.TabelaB));
            precos.Add(new PickerItemPreco($"Tabela C - { string.Format("{0:C}", PrecoFilial.TabelaC) }", PrecoFilial.TabelaC));


            Precos = precos;

            if (Item.ValorOriginal > 0)
            {
                // Matches by exact double equality; a saved price found in no table gets its own
                // "Venda" entry so it can still be selected.
                PrecoSelecionado = Precos.Find(a => a.Preco == Item.ValorOriginal);
                if (PrecoSelecionado == null)
                {
                    Precos.Add(new PickerItemPreco($"Venda - { string.Format("{0:C}", Item.ValorOriginal)}", Item.ValorOriginal));
                    PrecoSelecionado = Precos.Find(a => a.Preco == Item.ValorOriginal);
                }
            }
            else
            {
                // A new item starts on the sale price.
                PrecoSelecionado = precos[0];
            }
        }
    }
}
