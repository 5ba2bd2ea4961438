/*
 * Shows the current company's unsent orders that have no comanda, and lets the user view, edit,
 * delete or send them. Setting IsActive calls RaiseIsActiveChanged, which calls Load; Load runs
 * ApplyFiltro and then CalculaTotal on a worker task. ApplyFiltro rebuilds Pedido from
 * PedidosService, wrapping each order in a PedidoSync whose IsCheck starts at IsCheckedAll. Total
 * is recomputed after each rebuild, delete and edit. SyncPedidos sends the checked unsent orders
 * and then calls Load again, but refuses the whole batch if any of them has a new client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Prism;
using Prism.Commands;
using Prism.Mvvm;
using Prism.Navigation;
using PedidosService = VelmeLia.Core.Services.PedidosService;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Interfaces;
using VelmeLia.Models;
using VelmeLia.Services;
using Xamarin.Forms;
using System.Collections.ObjectModel;
using System.Windows.Input;
using Acr.UserDialogs;

namespace VelmeLia.ViewModels
{
    public class PedidosPageViewModel : ViewModelBase, IActiveAware
    {
        private IUserDialogs _dialogs;
        private PedidosService _pedidosService;
        private ProdutosService _produtosService;
        private IRouterService _routerService;

        private double _total;
        private List<Pedidos> _pedidoRaw;
        private ObservableCollection<PedidoSync> _pedido;
        private string _exibicaoSelecionada;
        private bool _isLoading;
        private bool _isEmpty;
        private bool _isActive;

        public ICommand SelecionaPedidoCommand { get; }
        public ICommand SelecionarTodosCommand { get; }
        
        public Command ApagarCommand { get; }
        public Command EditarCommand { get; }
        public Command VisualizarCommand { get; }
        public Command AbrirConsultaCommand { get; }
        
        public double Total
        {
            get => _total;
            set => SetProperty(ref _total, value);
        }

        public ObservableCollection<PedidoSync> Pedido
        {
            get => _pedido;
            // ExibeMensagemSemRegistro is derived from Pedido, so the view is told to re-read it
            // whenever the list is replaced.
            set => SetProperty(ref _pedido, value, () => RaisePropertyChanged(nameof(ExibeMensagemSemRegistro)));
        }

        public string[] Exibicoes { get; set; }

        public string ExibicaoSelecionada
        {
            get => _exibicaoSelecionada;
            // Changing the selected display rebuilds the list and recomputes Total straight away.
            set { SetProperty(ref _exibicaoSelecionada, value); ApplyFiltro(); CalculaTotal(); }
        }

        public event EventHandler IsActiveChanged;

        public bool IsLoading
        {
            get => _isLoading;
            set => SetProperty(ref _isLoading, value, () => RaisePropertyChanged(nameof(ExibeMensagemSemRegistro)));
        }

        public bool IsEmpty
        {
            get => _isEmpty;
            set => SetProperty(ref _isEmpty, value);
        }

        public bool ExibeMensagemSemRegistro
        {
            // A null Pedido gives false, because null == 0 is false, so the empty message appears
            // only for a loaded, empty list while IsLoading is false.
            get { return !IsLoading && Pedido?.Count == 0; }
        }

        public DelegateCommand SyncPedidosCommand { set; get; }

        public bool IsActive
        {
            get => _isActive;
            // SetProperty runs the callback only when the value actually changes, so each
            // activation or deactivation fires IsActiveChanged once and reloads.
            set => SetProperty(ref _isActive, value, RaiseIsActiveChanged);
        }

        private bool _isCheckedAll = true;

        public bool IsCheckedAll
        {
            get => _isCheckedAll;
            // Rebuilding the list gives every row the new IsCheck value and discards any row
            // checked or unchecked by hand.
            set { SetProperty(ref _isCheckedAll, value); ApplyFiltro(); }
        }

        public PedidosPageViewModel(IRouterService routerService, IUserDialogs dialogs,
            ProdutosService produtosService, PedidosService pedidosService)
        {           
            _dialogs = dialogs;
            _pedidosService = pedidosService;
            _produtosService = produtosService;

            // CanSyncPedidos is re-evaluated when Pedido is replaced. Pedido.Remove in
            // ApagarPedido does not raise a Pedido change.
            SyncPedidosCommand = new DelegateCommand(SyncPedidos, CanSyncPedidos)
                .ObservesProperty(() => Pedido);

            ApagarCommand = new Command(Apagar);
            EditarCommand = new Command(Editar);
            VisualizarCommand = new Command(Visualizar);

            _routerService = routerService;
            SelecionaPedidoCommand = new Command(Seleciona);
            AbrirConsultaCommand = new Command(AbrirConsulta);

        }

        private async void AbrirConsulta()
        {
            await _routerService.ConsultaPedido(null);
        }

        private async void Seleciona(object item)
        {
            // The command parameter must be a ListViewExTappedParam, or the cast throws.
            var itemSelecionado = (ListViewExTappedParam)item;

            var opcoes = new[] { "Visualizar", "Editar" };
            // Tapping "fechar" returns that text, which matches no branch below, so nothing
            // happens.
            var r = await _dialogs.ActionSheetAsync("Selecione uma ação", "fechar", "Deletar", null, opcoes);

            if (r == "Deletar") Apagar(itemSelecionado.Item);
            else if (r == "Visualizar") Visualizar(itemSelecionado.Item);
            else if (r == "Editar") Editar(itemSelecionado.Item);
        }

        private async void Editar(object obj)
        {
            var pedido = (PedidoSync)obj;
            
            // Only orders not yet sent can be edited. Apagar applies the same rule.
            if (!pedido.Pedido.IsSync)            
                await EditarPedido(pedido);
            else
                await _dialogs.AlertAsync("Esse pedido não pode ser editado, ele já foi enviado.");
        }

        private async void Apagar(object obj)
        {
            var pedido = (PedidoSync)obj;
            if (!pedido.Pedido.IsSync)            
                await ApagarPedido(pedido);           
            else
                await _dialogs.AlertAsync("Esse pedido não pode ser apagado, ele já foi enviado.");
        }

        private async void Visualizar(object obj)
        {
            var pedido = (PedidoSync)obj;

            await VisualizarPedido(pedido);
        }

        private async Task EditarPedido(PedidoSync pedido)
        {
            await _routerService.EditarPedido(pedido.Pedido);
            // Once the edit navigation completes, Total is recomputed from the rows currently in
            // Pedido.
            CalculaTotal();
        }

        private async Task VisualizarPedido(PedidoSync pedido)
        {
            await _routerService.VisualizarPedido(pedido.Pedido);
        }

        private async Task ApagarPedido(PedidoSync pedido)
        {
            // If the user answers "Não", the method returns without showing the loading dialog.
            if (await _dialogs.ConfirmAsync("Tem certeza que deseja apagar esse pedido?", "Aviso", "Sim", "Não"))
            {
                _dialogs.ShowLoading("Apagando pedido...");

                // On success the product list is refreshed, the row is removed in place and Total
                // is recomputed. HideLoading runs after either outcome.
                if (await _pedidosService.Apagar(pedido.Pedido))
                {
                    await _produtosService.RefreshList();
                    Pedido.Remove(pedido);
                    CalculaTotal();
                }
                else
                    await _dialogs.AlertAsync("Não foi possível apagar o pedido.");

                _dialogs.HideLoading();
            }
        }

        public void ApplyFiltro()
        {
            // While the tab is inactive nothing is queried and Pedido keeps its previous contents.
            if (IsActive)
            {
                // Keeps orders that are not synced, that belong to AuthService.Empresa, and whose
                // Comanda is null or empty.
                var lista = _pedidosService.Get(p => p.IsSync == false
                                         && p.Empresa.Id == AuthService.Empresa.Id
                                         && string.IsNullOrEmpty(p.Comanda));

                IsEmpty = lista.Count == 0;
                // Pedido is replaced with a new collection rather than refilled, which raises the
                // property change that CanSyncPedidos and ExibeMensagemSemRegistro depend on.
                Pedido = new ObservableCollection<PedidoSync>(lista.Select(pedido => new PedidoSync { IsCheck = IsCheckedAll, Pedido = pedido }).ToList());

            }
        }

        public void Load()
        {
            // IsLoading brackets the work so that ExibeMensagemSemRegistro stays false until the
            // filter and total have finished.
            Task.Run(() =>
            {
                IsLoading = true;
                ApplyFiltro();
                CalculaTotal();
                IsLoading = false;
            });
        }

        private void CalculaTotal()
        {
            if (Pedido != null)
                Total = Pedido.Sum(p => p.Pedido.Total);
        }

        public bool CanSyncPedidos()
        {
            // A null Pedido makes the comparison null > 0, which is false, so sending is disabled.
            return Pedido?.Count > 0;
        }

        public async void SyncPedidos()
        {           
            var pedidos = Pedido.Where(p => p.IsCheck && !p.Pedido.IsSync).ToList();

            // A single checked order whose client is new blocks the whole batch, even if the other
            // orders could be sent.
            if (pedidos.Where(p => p.Pedido.Cliente.IsClienteNovo).ToList().Count == 0)
            {

                if (pedidos.Count > 0)
                {
                    var result = pedidos.Select(l => l.Pedido).ToList();
                    _dialogs.ShowLoading("Enviando pedidos...");

                    try
                    {
                        await _pedidosService.EnviarPedidos(result);
                        await _dialogs.AlertAsync("Pedidos enviados com sucesso", "", "Ok");
                    }
                    catch (Exception ex)
                    {
                        // After a failure the loading dialog is still hidden and the list is
                        // reloaded below.
                        await _dialogs.AlertAsync("Houve um erro, não foi possível enviar os pedidos", "", "Ok");
                    }

                    _dialogs.HideLoading();

                    // Reloading drops sent orders from the list, because ApplyFiltro keeps only
                    // those with IsSync false.
                    Load();
                }
                else
                    await _dialogs.AlertAsync("Nenhum pedido foi selecionado para ser enviado", "", "Ok");
            }
            else
            {
                await _dialogs.AlertAsync("Existe pedidos com cliente novo que não foi sincronizado", "", "Ok");
            }
        }

        protected virtual void RaiseIsActiveChanged()
        {
            IsActiveChanged?.Invoke(this, EventArgs.Empty);
            // The event is raised before reloading, so handlers run while Pedido still holds the
            // old list.
            Load();
        }
        
    }
}
