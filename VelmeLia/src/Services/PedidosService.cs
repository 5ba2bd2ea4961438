/*
 * Manages sales orders (NovoPedido) kept in the local SQLite database and their exchange with the
 * web service. The read methods build order lists for the signed-in seller and company. They then
 * fill each order's Empresa, Cliente, items and sometimes payment form with separate lookups per
 * order. PedidosAgrupados instead totals the items in one grouped SQL query. Salvar writes an
 * order and replaces all its items inside one transaction, and Send posts orders and marks them
 * through SaveResult with the server's answer. UpdatePedidosFromWebService copies server changes
 * onto orders already stored locally and flags them as PedidoAtualizado, which the
 * SomenteAtualizados filters then select.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AppCenter.Crashes;
using Prism.Navigation;
using Prism.Services;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Models;
using VelmeLia.Models;
using SQLite;
using PedidoRequest = VelmeLia.Models.PedidoRequest;

namespace VelmeLia.Services
{
    public class PedidosService
    {
        private SQLiteAsyncConnection _db;
        private IPageDialogService _dialogService;
        private NovoPedidoService _novoPedidoService;
        private INavigationService _navigationService;
        private HttpService _httpService;
        private VendedoresService _vendedoresService;

        public PedidosService(SQLiteAsyncConnection db,
            IPageDialogService dialogService,
            NovoPedidoService novoPedidoService,
            INavigationService navigationService,
            HttpService httpService,
            VendedoresService vendedoresService)
        {
            _db = db;
            _dialogService = dialogService;
            _novoPedidoService = novoPedidoService;
            _navigationService = navigationService;
            _httpService = httpService;
            _vendedoresService = vendedoresService;
        }

        /// <summary>
        /// Builds a raw SQL where clause from the filter and returns orders joined to their
        /// clients, so an order whose IdCliente matches no client row is never returned. With a
        /// null filter every joined order comes back, unsorted. Dates are compared as tick counts
        /// over whole days: DataInicial on day 10 at 14:30 and DataFinal on day 12 at 09:00 give
        /// the range from day 10, 00:00 inclusive, to day 13, 00:00 exclusive.
        /// </summary>
        public async Task<List<NovoPedido>> GetPedidosWithFilter(FiltroConsulta filtroConsulta)
        {
            var query = "";
            // Holds the values for the ? placeholders, which bind by position. They are added in
            // the same order as their clauses are appended, client id before city.
            var parametros = new List<object>();

            if (filtroConsulta != null)
            {
                query = "where novoPedido.DataLancamento >= " + filtroConsulta.DataInicial.Date.Ticks;
                query += " and novoPedido.DataLancamento <  " + filtroConsulta.DataFinal.Date.AddDays(1).Ticks;

                if (filtroConsulta.Cliente != null)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "cliente.id = ?";
                    parametros.Add(filtroConsulta.Cliente.Id);
                }

                if (filtroConsulta.Cidade != null)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "cliente.NomeCidade = ?";
                    parametros.Add(filtroConsulta.Cidade);
                }

                if (filtroConsulta.SomenteAtualizados)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "novoPedido.PedidoAtualizado = 1";
                }
            }

            var pedidos = await _db.QueryAsync<NovoPedido>("select novopedido.* from novopedido inner join cliente on novoPedido.IdCliente = cliente.id " + query, parametros.ToArray());

            foreach (var item in pedidos)
            {
                // EmpresaId 0 takes the first stored Empresa. Any other id goes through GetAsync,
                // which throws if that company row is missing, whereas the FindAsync calls below
                // leave null.
                if (item.EmpresaId == 0)
                    item.Empresa = await _db.Table<Empresa>().FirstOrDefaultAsync();
                else
                    item.Empresa = await _db.GetAsync<Empresa>(item.EmpresaId);

                item.Cliente = await _db.FindAsync<Cliente>(item.IdCliente);
                item.FormaPagamento = await _db.FindAsync<FormaPagamento>(item.IdFormaPagamento);

                // Items are queried per order and each item then loads its own product, so the
                // number of queries grows with both orders and items.
                item.Itens = await _db.Table<ItemPedido>().Where(i => i.IdPedido == item.Id).ToListAsync();

                foreach (var iItem in item.Itens)
                {
                    await iItem.LoadProduto(_db);
                }
            }

            return pedidos;
        }

        /// <summary>
        /// Returns orders of the signed-in seller for the current company or with EmpresaId 0, read
        /// through LINQ rather than raw SQL. isFiltroNaoEnviado takes precedence over the filter
        /// and selects only orders not yet synced, unsorted. Every other branch sorts by newest
        /// DataLancamento first. Unlike GetPedidosWithFilter, it loads neither FormaPagamento nor
        /// the items' products.
        /// </summary>
        public async Task<IList<NovoPedido>> Load(bool isFiltroNaoEnviado = false, FiltroConsulta filtroConsulta = null)
        {
            IList<NovoPedido> lista;
           
            if (isFiltroNaoEnviado)
            {
                lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id && p.IsSync == false).ToListAsync();
            }
            else if (filtroConsulta != null)
            {
                // The end bound is one day after DataFinal, kept apart from the caller's filter,
                // which stays as given. Time of day is kept, unlike the SQL filter, which
                // truncates to the date.
                var dataFinal = filtroConsulta.DataFinal.AddDays(1);

                // The four branches cover the combinations of SomenteAtualizados and Cliente.
                // Cidade is not part of any query and is applied after loading.
                if (filtroConsulta.SomenteAtualizados && filtroConsulta.Cliente != null)
                {
                    lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id && p.IdCliente == filtroConsulta.Cliente.Id && p.DataLancamento >= filtroConsulta.DataInicial && p.DataLancamento < dataFinal && p.PedidoAtualizado == true).OrderByDescending(p => p.DataLancamento).ToListAsync();
                }
                else if (filtroConsulta.SomenteAtualizados)
                {
                    lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id && p.DataLancamento >= filtroConsulta.DataInicial && p.DataLancamento < dataFinal && p.PedidoAtualizado == true).OrderByDescending(p => p.DataLancamento).ToListAsync();
                }
                else if (filtroConsulta.Cliente != null)
                {
                    lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id && p.IdCliente == filtroConsulta.Cliente.Id && p.DataLancamento >= filtroConsulta.DataInicial && p.DataLancamento < dataFinal).OrderByDescending(p => p.DataLancamento).ToListAsync();
                }
                else
                {
                    lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id && p.DataLancamento >= filtroConsulta.DataInicial && p.DataLancamento < dataFinal).OrderByDescending(p => p.DataLancamento).ToListAsync();
                }
            }
            else
            {
                lista = await _db.Table<NovoPedido>().Where(p => (p.EmpresaId == AuthService.Empresa.Id || p.EmpresaId == 0) && p.IdVendedor == AuthService.Usuario.Id).OrderByDescending(p => p.DataLancamento).ToListAsync();
            }

            foreach (var item in lista)
            {
                if (item.EmpresaId == 0)
                    item.Empresa = await _db.Table<Empresa>().FirstOrDefaultAsync();
                else
                    item.Empresa = await _db.GetAsync<Empresa>(item.EmpresaId);

                // FindAsync leaves Cliente null when the client row is missing instead of failing.
                item.Cliente = await _db.FindAsync<Cliente>(item.IdCliente);
                item.Itens = await _db.Table<ItemPedido>().Where(i => i.IdPedido == item.Id).ToListAsync();
            }

            // The city filter runs in memory after Cliente is loaded; an order whose client row
            // is missing has no city and is left out.
            if (filtroConsulta != null && !string.IsNullOrEmpty(filtroConsulta.Cidade))
            {
                // This also runs when isFiltroNaoEnviado is true and a filter is passed, which
                // narrows the unsent orders by city.
                lista = lista.Where(l => l.Cliente?.NomeCidade == filtroConsulta.Cidade).ToList();
            }

            return lista;
        }

        /// <summary>
        /// Returns one summary row per order, grouped by NovoPedido.id and sorted newest first,
        /// using the same filter clauses and placeholder order as GetPedidosWithFilter. The inner
        /// join on ItemPedido leaves out orders with no items. CreditoDebito is the summed
        /// ValorTotal minus the sum of ValorOriginal times Quantidade. For example, items with
        /// ValorTotal 30 and 20, ValorOriginal 10 and 5, and quantities 2 and 5 give 50 minus (20 +
        /// 25) = 5.
        /// </summary>
        public async Task<List<PedidosPorCliente>> PedidosAgrupados(FiltroConsulta filtroConsulta = null)
        {
            var query = "";
            var parametros = new List<object>();

            if (filtroConsulta != null)
            {
                query = "where novoPedido.DataLancamento >= " + filtroConsulta.DataInicial.Date.Ticks;
                query += " and novoPedido.DataLancamento <  " + filtroConsulta.DataFinal.Date.AddDays(1).Ticks;

                if (filtroConsulta.Cliente != null)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "cliente.id = ?";
                    parametros.Add(filtroConsulta.Cliente.Id);
                }

                if (filtroConsulta.Cidade != null)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "cliente.NomeCidade = ?";
                    parametros.Add(filtroConsulta.Cidade);
                }

                if (filtroConsulta.SomenteAtualizados)
                {
                    if (string.IsNullOrEmpty(query))
                        query = "where ";
                    else
                        query += " and ";
                    query += "novoPedido.PedidoAtualizado = 1";
                }
            }

            
            
            return await _db.QueryAsync<PedidosPorCliente>("select NovoPedido.id as IdPedido, cliente.id as IdCliente, cliente.fantasia as NomeCliente, sum(ItemPedido.ValorTotal) as ValorTotal, sum(ItemPedido.ValorOriginal) as ValorOriginal, (sum(ItemPedido.ValorTotal) - sum(ItemPedido.ValorOriginal*ItemPedido.Quantidade)) as CreditoDebito, NovoPedido.DataLancamento as Data from novopedido inner join itemPedido on novopedido.id = itemPedido.IdPedido inner join cliente on novoPedido.IdCliente = cliente.id " + query + " group by  NovoPedido.id order by Data desc", parametros.ToArray());
        }

        /// <summary>
        /// Same as Send. The overload without arguments downloads server changes instead.
        /// </summary>
        public async Task<bool> SyncPedidos(List<NovoPedido> pedidos)
        {
            return await Send(pedidos);
        }

        /// <summary>
        /// Posts all the given orders in one PedidoRequest. When the call returns, SaveResult
        /// stores its answer on every order, so a false reply marks them all unsynced. When the
        /// call throws, the orders are left as they were and false is returned.
        /// </summary>
        public async Task<bool> Send(List<NovoPedido> pedidos)
        {
            var Request = new PedidoRequest(pedidos);

            try
            {
                var ret = await _httpService.Post<bool>("VendasMobile.wso/RecebePedidos/JSON/", Request, 0.5);
                await SaveResult(pedidos, ret);
                return ret;
            }
            catch (Exception e)
            {
                return false;
            }
        }

        public async Task Editar(NovoPedido pedido)
        {
            await _navigationService.NavigateAsync("ResumoPedidoPage");
        }

        public async Task Visualizar(NovoPedido pedido)
        {
            await _navigationService.NavigateAsync("VisualizarPedidoPage");
        }

        public async Task Apagar(NovoPedido pedido)
        {
            // Only orders not yet synced are deleted, by their primary key. A synced order stays
            // and the user gets an alert instead.
            if (!pedido.IsSync)
            {
                await _db.DeleteAsync(pedido);
            }
            else
            {
                await _dialogService.DisplayAlertAsync("Alerta", "Esse pedido já foi sincronizado, ele não pode ser apagado.", "Fechar");
            }
        }

        /// <summary>
        /// GetAsync throws when a row is missing, so an order with a missing client fails here,
        /// unlike in Load. EmpresaId 0 takes the first stored Empresa, as in Load.
        /// </summary>
        public async Task<NovoPedido> Get(int idPedido)
        {
            var pedido = await _db.GetAsync<NovoPedido>(idPedido);

            // Items arrive with their Produto attached, through CarregaItens.
            pedido.Itens = await CarregaItens(idPedido);

            pedido.Cliente = await _db.GetAsync<Cliente>(pedido.IdCliente);
            pedido.FormaPagamento = await _db.GetAsync<FormaPagamento>(pedido.IdFormaPagamento);
            if (pedido.EmpresaId == 0)
                pedido.Empresa = await _db.Table<Empresa>().FirstOrDefaultAsync();
            else
                pedido.Empresa = await _db.GetAsync<Empresa>(pedido.EmpresaId);

            return pedido;
        }

        /// <summary>
        /// Loads every item of one order and attaches its Produto. GetAsync throws if an item
        /// points to a product that is no longer stored.
        /// </summary>
        public async Task<List<ItemPedido>> CarregaItens(int idPedido)
        {
            var itens = await _db.Table<ItemPedido>().Where(i => i.IdPedido == idPedido).ToListAsync();

            foreach (var item in itens)
            {
                item.Produto = await _db.GetAsync<Database.Models.Produto>(item.IdProduto);
            }

            return itens;
        }

        /// <summary>
        /// Writes the order and its full item list in one transaction. An existing order (Id not 0)
        /// is updated and its old items deleted, while a new one is inserted. Any exception rolls
        /// the transaction back, is reported to App Center Crashes and turns into false.
        /// </summary>
        public async Task<bool> Salvar(NovoPedido pedido)
        {
            try
            {
                await _db.RunInTransactionAsync((db) =>
                {
                    if (pedido.Id != 0)
                    {
                        db.Update(pedido);
                        db.Execute("delete from ItemPedido where IdPedido = ?", pedido.Id);
                    }
                    else
                    {
                        db.Insert(pedido);
                    }

                    // IdPedido is read after Insert, so new orders rely on Insert filling in their
                    // key. Each item Id is reset to 0 so the items go in as new rows in place of
                    // the deleted ones.
                    foreach (var item in pedido.Itens)
                    {
                        item.Id = 0;
                        item.IdPedido = pedido.Id;
                    }

                    db.InsertAll(pedido.Itens);
                });

                return true;
            }
            catch (Exception e)
            {
                Crashes.TrackError(e);
                return false;
            }
        }

        /// <summary>
        /// Sets IsSync to the given result on every order and writes them all back in one
        /// UpdateAllAsync call.
        /// </summary>
        public async Task SaveResult(IList<NovoPedido> pedidos, bool result)
        {
            foreach (var pedido in pedidos)
            {
                pedido.IsSync = result;
            }

            await _db.UpdateAllAsync(pedidos);
        }

        /// <summary>
        /// Any exception yields false and leaves Config.LastSyncPedidos unchanged, so the time is
        /// recorded only after a full pass.
        /// </summary>
        public async Task<bool> SyncPedidos()
        {
            try
            {
                await UpdatePedidosFromWebService();
                Config.LastSyncPedidos = DateTime.Now;
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Fetches the orders exported for the signed-in seller and company. Only orders already
        /// present locally are touched, and server orders with an unknown Id are skipped. For each
        /// match, the header fields are copied, PedidoAtualizado is set, the local items are
        /// deleted and the server items are inserted under the local order's Id.
        /// </summary>
        public async Task UpdatePedidosFromWebService()
        {
            var pedidos = await _httpService.Get<List<NovoPedido>>(string.Format("VendasMobile.wso/ExportaPedidos/JSON/?iVendedorId={0}&iNroPed=0&iNroFil={1}", AuthService.Usuario.Id, AuthService.Empresa.Id), 0.5, false);

            foreach (var item in pedidos)
            {
                var pedido = await _db.FindAsync<NovoPedido>(item.Id);

                if (pedido != null)
                {
                    pedido.IdCliente = item.IdCliente;
                    pedido.EmpresaId = item.EmpresaId;
                    pedido.IdFormaPagamento = item.IdFormaPagamento;
                    pedido.IdVendedor = item.IdVendedor;
                    pedido.Observacao = item.Observacao;
                    pedido.PedidoAtualizado = true;

                    // Deleting before inserting leaves the order with exactly the server's item
                    // list rather than a merge of old and new.
                    await _db.ExecuteAsync("delete from ItemPedido where IdPedido = ?", pedido.Id);
                    await _db.UpdateAsync(pedido);

                    foreach (var it in item.Itens)
                    {
                        it.IdPedido = pedido.Id;
                        await _db.InsertAsync(it);
                    }
                }
            }

        }
    }
}
