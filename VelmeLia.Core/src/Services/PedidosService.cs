/*
 * Keeps one order under edit in memory, stores orders in a local LiteDB database, and exchanges
 * them with a remote web service over HTTP. The editing and total methods all work on the Pedido
 * property, so NovoPedido must run (or an order be assigned) before any of them, and SalvarPedido
 * then persists it. Saving and deleting adjust product stock balances when the logged-in company
 * controls stock, reading company and user from AuthService. UpdatePedidosFromWebService and
 * ImportarPedido rebuild server orders as local ones and save them through SalvarPedido, so stock
 * is adjusted the same way. New local Ids come from incrementing Config.LastIdPedido.
 */
using VelmeLia.Core.Models;
using VelmeLia.Database.Models;
using VelmeLia.Database.Collections;
using FormaPagamento = VelmeLia.Database.Collections.FormaPagamento;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using LiteDB;
using VelmeLia.Core.Exceptions;

namespace VelmeLia.Core.Services
{
    public class PedidosService
    {
        /// <summary>
        /// Local store behind every query and update here; each method fetches the collection it
        /// needs by type.
        /// </summary>
        LiteDatabase _db;
        /// <summary>
        /// Sends the GET and POST requests to paths under Config.WebServiceUrl and turns their JSON
        /// replies into the requested types.
        /// </summary>
        HttpService _httpService;

        /// <summary>
        /// Order under edit. It is null until NovoPedido runs or an order is assigned, and every
        /// Adicionar, Editar and Excluir method and the total calculations dereference it.
        /// </summary>
        public Pedidos Pedido { get; set; }

        public PedidosService(LiteDatabase db, HttpService httpService)
        {
        
            _db = db;
            _httpService = httpService;

        }

        #region Pedido Local

        /// <summary>
        /// Starts an empty order for the logged-in seller and company. Only the Id of Vendedor and
        /// Empresa is written, so a new Pedidos must already carry both objects.
        /// </summary>
        public void NovoPedido()
        {
            Pedido = new Pedidos();
            Pedido.Vendedor.Id = AuthService.Usuario.Id;
            Pedido.Empresa.Id = AuthService.Empresa.Id;
        }

        /// <summary>
        /// Makes a given order, for example one loaded with Get, the order under edit.
        /// </summary>
        public void NovoPedido(Pedidos pedido)
        {
            Pedido = pedido;
        }

        public void AdicionarCliente(Clientes clientes)
        {
            Pedido.Cliente = clientes;
        }

        public void AdicionarPagamento(FormaPagamento formaPagamento)
        {
            Pedido.FormaPagamento = formaPagamento;
        }

        public void AdicionarDataEntrega(DateTime dataEntrega)
        {
            Pedido.DataEntrega = dataEntrega;
        }

        public void AdicionarObservacao(string observacao)
        {
            Pedido.Observacao = observacao;
        }

        public void AdicionarComanda(string comanda)
        {
            Pedido.Comanda = comanda;
        }

        /// <summary>
        /// Only stores the discount type and amount on the order; AcresDescValor turns them into
        /// money later.
        /// </summary>
        public void AdicionarDesconto(TipoValor tipoDescAcresc, double acrescDesc)
        {
            Pedido.TipoDesconto = tipoDescAcresc;
            Pedido.Desconto = acrescDesc;
        }

        public void AdicionarAcrescimo(TipoValor tipoDescAcresc, double acrescDesc)
        {
            Pedido.TipoAcrescimo = tipoDescAcresc;
            Pedido.Acrescimo = acrescDesc;
        }

        /// <summary>
        /// Maps the label text to the code stored on the order. The company bonus becomes "2" and
        /// the seller bonus "1". Any other text, null included, sets an empty string.
        /// </summary>
        public void AdicionarBonificacao(string bonificacao)
        {
            if (bonificacao == "Bonificação da empresa")
            {
                Pedido.Bonificacao = "2";
            }
            else if (bonificacao == "Bonificação do vendedor")
            {
                Pedido.Bonificacao = "1";
            }
            else
            {
                Pedido.Bonificacao = "";
            }
        }

        public void AdicionarNotaFiscal(NotaFiscal notaFiscal)
        {
            Pedido.NotaFiscal = notaFiscal;
        }

        public void AdicionarItem(Itens item)
        {
            Pedido.Itens.Add(item);
        }

        /// <summary>
        /// Remove matches by Equals, so without an override only the same instance is removed. An
        /// item that is not in the list leaves it unchanged.
        /// </summary>
        public void ExcluirItem(Itens item)
        {
            Pedido.Itens.Remove(item);
        }

        /// <summary>
        /// Replaces the item at a position. An index outside 0..Count-1 throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public void EditarItem(int index, Itens item)
        {
            Pedido.Itens[index] = item;
        }

        /// <summary>
        /// Turns a discount or surcharge into money. A percentage is taken of Pedido.TotalBruto: 10
        /// with a gross total of 250 gives 25. Any other type returns the amount as given, and 0
        /// returns 0 for either type.
        /// </summary>
        public double AcresDescValor(TipoValor tipo, double acresDesc)
        {
            if (acresDesc == 0)
            {
                return 0;
            }
            if (tipo == TipoValor.Porcentagem)
            {
                return (acresDesc * Pedido.TotalBruto) / 100;
            }
            else
            {
                return acresDesc;
            }
        }


        /// <summary>
        /// Net total of the current order: the sum of item ValorLiquido, plus the surcharge, minus
        /// the discount. Note that acrescimo comes before desconto in the parameters. Example:
        /// items of 100 and 50, a 10% discount on a gross total of 150 (15) and a fixed surcharge
        /// of 5 give 150 + 5 - 15 = 140. A result of zero or less returns 0.
        /// </summary>
        public double Total(TipoValor tipoDesconto, TipoValor tipoAcrescimo, double acrescimo, double desconto)
        {
            var valorDesconto = AcresDescValor(tipoDesconto, desconto);
            var valorAcrescimo = AcresDescValor(tipoAcrescimo, acrescimo) - valorDesconto;
            var val = Pedido.Itens.Sum(i => i.ValorLiquido);
            val += valorAcrescimo;
            if(val > 0)
                return val;
            return 0;
        }

        /// <summary>
        /// Adds each item's ValorOriginal as stored, without multiplying by quantity.
        /// </summary>
        public double TotalOriginal()
        {
            return Pedido.Itens.Sum(i => i.ValorOriginal);
        }

        /// <summary>
        /// Lists every item ever sold to the current order's customer, newest order first, as one
        /// entry per item with product Id, unit price, order date and quantity. Pedido.Cliente must
        /// be set.
        /// </summary>
        public List<ProductsBuyed> ProdutosVendidosCliente()
        {
            var res = _db.GetCollection<Pedidos>()
                .Find(p => p.Cliente.Id == Pedido.Cliente.Id, 0, int.MaxValue).OrderByDescending(i => i.DataLancamento)
                .SelectMany(a => a.Itens.Select(i => new {Item = i, a.DataLancamento}))
                .Select(i => new ProductsBuyed(i.Item.Produto.Id, i.Item.ValorUnitario, i.DataLancamento,i.Item.Quantidade));

            return res.ToList();

        }
        #endregion

        #region Manipulação do Banco de dados Local

        /// <summary>
        /// Persists an order in a fixed sequence. It first fills a missing date and Id, then
        /// returns the stock taken by the stored version, upserts, advances the customer's
        /// last-sale date, and finally deducts the new quantities. Because of this sequence, saving
        /// the same order twice does not deduct its stock twice.
        /// </summary>
        public async Task SalvarPedido(Pedidos pedido)
        {
            // An unset date (DateTime.MinValue) is replaced with the moment of saving.
            if (pedido.DataLancamento == default(DateTime))
            {
                pedido.DataLancamento = DateTime.Now;
            }

            // Zero marks an order that was never stored. The counter is raised first, so if it was
            // 41 the order gets Id 42.
            if (pedido.Id == 0)
            {
                Config.LastIdPedido++;
                pedido.Id = Config.LastIdPedido;
            }

            // A stored order first gives back what it had taken, so the stock always reflects the
            // order as last saved.
            var anterior = _db.GetCollection<Pedidos>().FindById(pedido.Id);
            if (anterior != null && AuthService.Empresa.IsControlaEstoque)
            {
                anterior.Itens.ForEach(a =>
                {
                    // Prefers the product object on the incoming order, so that the return here
                    // and the deduction below act on one instance. Example: 3 units before and 5
                    // now on a balance of 10 give 10 + 3 - 5 = 8. Otherwise the product is loaded,
                    // and one found nowhere is skipped.
                    var produto = pedido.Itens.FirstOrDefault(i => i.Produto.Id == a.Produto.Id)?.Produto ?? _db.GetCollection<Produtos>().FindById(a.Produto.Id);
                    if (produto == null)
                        return;
                    // GetSaldo and SetSaldo both take IsSaldoGeral and the company Id, so the
                    // balance read is the same one written back.
                    produto.SetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id, produto.GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id) + a.Quantidade);
                    _db.GetCollection<Produtos>().Update(produto);
                });
            }

            // Upsert inserts when the Id is not stored yet and replaces the stored order
            // otherwise.
            _db.GetCollection<Pedidos>()
                .Upsert(pedido);

            // Only a customer with a non-zero Id is looked up, and one not stored here is skipped.
            // The customer's last-sale date only moves forward, so saving an older order never
            // overwrites a newer date.
            if(pedido.Cliente != null)
                if (pedido.Cliente?.Id != 0)
                {
                    var clientes = _db.GetCollection<Clientes>();
                    var cliente = clientes.FindById(pedido.Cliente?.Id ?? 0);
                    if (cliente != null && cliente.UltimaVenda < pedido.DataLancamento)
                    {
                        cliente.UltimaVenda = pedido.DataLancamento;
                        clientes.Update(cliente);
                    }
                }


            // Stock is reduced by each item's quantity; Apagar adds them back on delete.
            if (AuthService.Empresa.IsControlaEstoque)
            {
                pedido.Itens.ForEach(i =>
                {
                    // Update writes the whole product object held by the item, so its other fields
                    // as held there replace the stored ones too.
                    i.Produto.SetSaldo(AuthService.Empresa.IsSaldoGeral,AuthService.Empresa.Id, i.Produto.GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id) - i.Quantidade);
                    _db.GetCollection<Produtos>().Update(i.Produto);
                });
            }

        }

        /// <summary>
        /// Saves the order under edit, which must have been set first.
        /// </summary>
        public async Task SalvarPedido()
        {
            await SalvarPedido(Pedido);

        }

        /// <summary>
        /// Asks the server for bank slips for the current order's invoice at the given bank.
        /// Pedido.NotaFiscal must be set, because its Numero goes in the query string with the
        /// company Id.
        /// </summary>
        public async Task<List<Boleto>> GerarBoleto(int bancoId)
        {
            var requestOptions = new HttpRequestOptions()
            {
                Url = $"{Config.WebServiceUrl}VendasMobile.wso/fGeraBoletoNfeApp/JSON/?iNroNf=" +
                      Pedido.NotaFiscal.Numero + $"&iFilial={AuthService.Empresa.Id}" +
                      $"&iBancoId={bancoId}"
            };

            return await _httpService.Get<List<Boleto>>(requestOptions);
        }

        /// <summary>
        /// Asks the server to issue the invoice for an order, which it identifies by company, order
        /// and seller Ids. Only Situacao 4 counts as success; any other status throws
        /// NotaFiscalException with the server's reply text. On success the reply is copied field
        /// by field into a new NotaFiscal, which is returned but not saved or attached to the order
        /// here.
        /// </summary>
        public async Task<NotaFiscal> EmitirNfe(Pedidos pedido)
        {

            var emissaoNfeParams = new EmissaoNfe() { Empresa_Id = pedido.Empresa.Id, Pedido_Id = pedido.Id, Vendedor_Id = pedido.Vendedor.Id };
            var requestOptions = new HttpRequestOptions() { Url = Config.WebServiceUrl + "VendasMobile.wso/GerarNota/JSON/", Parameters = emissaoNfeParams };
            var response = await  _httpService.Post<EmissaoNfeReturn>(requestOptions);

            if (response.Situacao != 4)
            {
                throw new NotaFiscalException(response.RespostaServidor);
            }

            else
            {
                var nota = new NotaFiscal()
                {
                    Chave = response.Chave,
                    Confis = response.Confis,
                    Emissao = response.Emissao,
                    DataAutorizacao = response.DataAutorizacao,
                    NaturezaOp = response.NaturezaOp,
                    Numero = response.Numero,
                    Observacao = response.Observacao,
                    ObservacaoFisco = response.ObservacaoFisco,
                    Pis = response.Pis,
                    Protocolo = response.Protocolo,
                    Serie = response.Serie,
                    TipoOp = response.TipoOp,
                    Total = response.Total,
                    TotalNf= response.TotalNf,
                    Icms = response.Icms,
                    IcmsSt = response.IcmsSt
                };
                // Emitente and Remetente must be present in the reply because they are read
                // directly. Itens may be missing, and then nota.Itens stays null.
                nota.Emitente = new NotaFiscalPessoa()
                {
                    Bairro = response.Emitente.Bairro,
                    Cep = response.Emitente.Cep,
                    Cidade = response.Emitente.Cidade,
                    Cnpj = response.Emitente.Cnpj,
                    Endereco = response.Emitente.Endereco,
                    Estado = response.Emitente.Estado,
                    Fantasia = response.Emitente.Fantasia,
                    Ie = response.Emitente.Ie,
                    Nome = response.Emitente.Nome,
                    Numero = response.Emitente.Numero

                };
                nota.Remetente = new NotaFiscalPessoa()
                {
                    Bairro = response.Remetente.Bairro,
                    Cep = response.Remetente.Cep,
                    Cidade = response.Remetente.Cidade,
                    Cnpj = response.Remetente.Cnpj,
                    Endereco = response.Remetente.Endereco,
                    Estado = response.Remetente.Estado,
                    Fantasia = response.Remetente.Fantasia,
                    Ie = response.Remetente.Ie,
                    Nome = response.Remetente.Nome,
                    Numero = response.Remetente.Numero

                };
                nota.Itens = response.Itens?.Select(i => new NotaFiscalItem()
                {
                    Codigo = i.Codigo,
                    Descricao = i.Descricao,
                    Quantidade = i.Quantidade,
                    Total = i.Total,
                    ValorUnitario = i.ValorUnitario,
                    Unidade = i.Unitario
                }).ToList();

                return nota;
            }
        }

        /// <summary>
        /// Include with Itens.Select is the path form for loading the product of every item in the
        /// list, not just the first.
        /// </summary>
        public async Task<Pedidos> Get(int id)
        {
            // Runs the lookup on a pool thread through Task.Run. The result is null when no order
            // has that Id.
            return await Task.Run(() =>
                _db.GetCollection<Pedidos>()
                    .IncludeAll()
                    .Include(a => a.Itens.Select(i => i.Produto))
                    .FindById(id)
            );
        }

        /// <summary>
        /// True when the customer has at least one order dated in the current calendar month. The
        /// upper bound is one tick before the next month starts; in a 30-day month the range runs
        /// from day 1 at 00:00 to day 30 at 23:59:59.9999999.
        /// </summary>
        public bool ExistClientePedidosNoMes(int cliente)
        {
            var today = DateTime.Today;
            var primeiroDiaDoMes = new DateTime(today.Year, today.Month, 1);
            var ultimoDiaDoMes = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)).AddDays(1).AddTicks(-1);

            var coll = _db.GetCollection<Pedidos>();
            // EnsureIndex creates the Cliente.Id index on first use and does nothing once it
            // exists.
            coll.EnsureIndex("Cliente.Id");

            return coll.FindOne(p => p.DataLancamento >= primeiroDiaDoMes && p.DataLancamento <= ultimoDiaDoMes && p.Cliente.Id == cliente) != null;
        }
        /// <summary>
        /// All orders dated in the current month, with their references loaded, using the same
        /// month bounds as ExistClientePedidosNoMes.
        /// </summary>
        public IEnumerable<Pedidos> PedidosNoMes()
        {
            var today = DateTime.Today;
            var primeiroDiaDoMes = new DateTime(today.Year, today.Month, 1);
            var ultimoDiaDoMes = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)).AddDays(1).AddTicks(-1);


            return _db.GetCollection<Pedidos>()
                .IncludeAll()
                .Find(p => p.DataLancamento >= primeiroDiaDoMes && p.DataLancamento <= ultimoDiaDoMes, 0, int.MaxValue);
        }

        /// <summary>
        /// Orders matching a LINQ predicate that LiteDB evaluates, returned as a list with
        /// references and each item's product loaded.
        /// </summary>
        public List<Pedidos> Get(System.Linq.Expressions.Expression<Func<Pedidos, bool>> predicate)
        {

            return _db.GetCollection<Pedidos>()
                .IncludeAll()
                .Include(a => a.Itens.Select(i => i.Produto))
                .Find(predicate, 0, int.MaxValue)
                .ToList();
        }

        /// <summary>
        /// Every stored order with its references and item products, loaded on a pool thread.
        /// </summary>
        public async Task<List<Pedidos>> Get()
        {
            return await Task.Run(() =>
                _db.GetCollection<Pedidos>()
                    .IncludeAll()
                    .Include(a => a.Itens.Select(i => i.Produto))
                    .FindAll().ToList()
            );
        }

        /// <summary>
        /// Deletes an order after adding its item quantities back to stock, using the product
        /// objects the order carries. It returns true when a record was deleted and false when the
        /// Id was not stored. The stock is restored in either case.
        /// </summary>
        public async Task<bool> Apagar(Pedidos pedidos)
        {
            return await Task.Run(async () =>
            {
                if (AuthService.Empresa.IsControlaEstoque)
                {
                    pedidos.Itens.ForEach(i =>
                    {
                        i.Produto.SetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id, i.Produto.GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id) + i.Quantidade);
                        _db.GetCollection<Produtos>().Update(i.Produto);
                    });
                }
                return _db.GetCollection<Pedidos>()
                    .Delete(pedidos.Id);
            });

        }

        /// <summary>
        /// Moves every order of customer idOld to idNew. Only Cliente.Id changes, and all the
        /// orders are written back in one Update call.
        /// </summary>
        public async Task UpdateClientesPedido(int idOld, int idNew)
        {
            await Task.Run(() =>
            {
                var pedidos = _db.GetCollection<Pedidos>()
                    .Find(p => p.Cliente.Id == idOld, 0, int.MaxValue).ToList();

                pedidos.ForEach(p =>
                {
                    p.Cliente.Id = idNew;
                });

                _db.GetCollection<Pedidos>().Update(pedidos);
            });
        }
        /// <summary>
        /// Ids of the products sold in any order dated this month. GroupBy keeps each Id once.
        /// </summary>
        public List<int> ProdutoJaVendidoNoMes()
        {
            var today = DateTime.Today;
            var primeiroDiaDoMes = new DateTime(today.Year, today.Month, 1);
            var ultimoDiaDoMes = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)).AddDays(1).AddTicks(-1);


            return _db.GetCollection<Pedidos>()
                .Find(p => p.DataLancamento >= primeiroDiaDoMes && p.DataLancamento <= ultimoDiaDoMes, 0, int.MaxValue)
                .SelectMany(a => a.Itens)
                .GroupBy(i => i.Produto.Id)
                .Select(i => i.Key)
                .ToList();
        }

        #endregion

        #region Sincronização com o servidor

        /// <summary>
        /// Wraps one order in a list so it goes through the batch path.
        /// </summary>
        public Task EnviarPreVenda(Pedidos pedidos)
        {
            var pedidosarr = new List<Pedidos>();
            pedidosarr.Add(pedidos);

            return EnviarPreVendas(pedidosarr);
        }

        /// <summary>
        /// Posts the orders as pre-sales, and the server answers true or false. On false,
        /// PedidoNotSaveException is thrown and no order is marked. On true, every order is flagged
        /// IsSync and written locally.
        /// </summary>
        public async Task EnviarPreVendas(List<Pedidos> pedidos)
        {
            var pedidoRequest = new PedidoRequestScope(pedidos);
            var requestOptions = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/RecebePreVenda/JSON/",
                Parameters = pedidoRequest
            };
            var succes = await _httpService.Post<bool>(requestOptions);

            if (!succes)
            {
                throw new PedidoNotSaveException("Houve um erro ao enviar os pedidos");
            }

            pedidos.ForEach(i =>
            {
                i.IsSync = true;
            });

            _db.GetCollection<Pedidos>().Update(pedidos);

        }

        /// <summary>
        /// Wraps one order in a list so it goes through the batch path.
        /// </summary>
        public Task EnviarPedidos(Pedidos pedidos)
        {
            var pedidosarr = new List<Pedidos>();
            pedidosarr.Add(pedidos);

            return EnviarPedidos(pedidosarr);
        }

        /// <summary>
        /// Posts the orders and pairs the returned Id list with them by position. A zero leaves
        /// that order unsynced, and any other value marks it IsSync and stores it as SystemId.
        /// Example: sending A, B and C and receiving [901, 0, 903] syncs only A and C. An empty
        /// reply throws PedidoNotSaveException.
        /// </summary>
        public async Task EnviarPedidos(List<Pedidos> pedidos)
        {
            var index = 0;
            var pedidoRequest = new PedidoRequestScope(pedidos);

            var requestOptions = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/fDefineDestinoPedidos/JSON/",
                Parameters = pedidoRequest
            };

            var orderIds = await _httpService.Post<List<int>>(requestOptions);

            if(orderIds.Count == 0)
            {
                throw new PedidoNotSaveException("Houve um erro ao enviar os pedidos");
            }

            pedidos.ForEach(i =>
            {
                if (orderIds[index] != 0)
                {
                    i.IsSync = true;
                    i.SystemId = orderIds[index];
                }
                index++;
            });

            _db.GetCollection<Pedidos>().Update(pedidos);
        }
        #endregion

        #region Log do Cliente

        /// <summary>
        /// Builds per-order rows for the customer log. The date filter on DataLancamento runs in
        /// LiteDB and reaches up to and including midnight after DataFinal, and every other filter
        /// runs in memory. In each row, ValorOriginal multiplies by quantity, ValorTotal adds
        /// ValorDesconto to the net item sum, and CreditoDebito is net minus original. Example: one
        /// item of 3 units at 10 with a net of 27 gives 30, 27 + ValorDesconto, and -3. An empty or
        /// "0" bonus reads as having none.
        /// </summary>
        public async Task<List<PedidosPorCliente>> PedidosAgrupados(FiltroConsulta filtroConsulta = null)
        {
            return await Task.Run(() =>
            {
                var colecao = _db.GetCollection<Pedidos>().IncludeAll()
                    .Include(p => p.Cliente)
                    .Include(p => p.FormaPagamento);


                IEnumerable<Pedidos> pedidos = new List<Pedidos>();
                // With no filter, or with its launch-date filter off, every stored order is read.
                if (filtroConsulta != null && filtroConsulta.IsUseDateFilter)
                {
                    pedidos = colecao.Find(
                        Query.Between("DataLancamento", 
                            filtroConsulta.DataInicial.Date, 
                            filtroConsulta.DataFinal.Date.AddDays(1)
                            ),0 , int.MaxValue);
                }
                else
                {
                    pedidos = colecao.FindAll();
                    
                }
                // Each filter passes when it is switched off or its field is empty, and all pass
                // with no filtroConsulta. Only orders of the current company are listed.
                return pedidos
                    .Where(p => p.Empresa.Id == AuthService.Empresa.Id && (filtroConsulta == null || (
                                    (p.DataFaturado >= filtroConsulta.DataInicialFaturamento.Date && p.DataFaturado <= filtroConsulta.DataFinalFaturamento.Date.AddDays(1)) ||
                                        !filtroConsulta.IsUseDateFilterFaturamento) &&
                                (filtroConsulta.Cliente != null && filtroConsulta.Cliente.Id == p.Cliente.Id || filtroConsulta.Cliente == null) &&
                                ((!string.IsNullOrEmpty(filtroConsulta.Cidade) && filtroConsulta.Cidade == p.Cliente.Cidade.Nome) || string.IsNullOrEmpty(filtroConsulta.Cidade)) &&
                                ((filtroConsulta.SomenteAtualizados && p.PedidoAtualizado) || !filtroConsulta.SomenteAtualizados) &&
                                ((filtroConsulta.SomenteBonificados == "Somente Vendas" && (p.Bonificacao == "Sem Bonificação" || string.IsNullOrEmpty(p.Bonificacao))) ||
                                 (filtroConsulta.SomenteBonificados == "Somente Bonificaçao" && p.Bonificacao != "Sem Bonificação" && !string.IsNullOrEmpty(p.Bonificacao)) ||
                                 filtroConsulta.SomenteBonificados == "Todos" || string.IsNullOrEmpty(filtroConsulta.SomenteBonificados))
                    ))
                    .Select(p => new PedidosPorCliente()
                    {
                        IdPedido = p.Id,
                        IdCliente = p.Cliente.Id,
                        Comanda = p.Comanda,
                        NomeCliente = p.Cliente.Nome,
                        Fantasia = p.Cliente.Fantasia,
                        Observacao = p.Observacao,
                        ProductsIds = p.Itens.Select(i => i.Produto.Id),
                        ValorOriginal = p.Itens.Sum(i => i.ValorOriginal * i.Quantidade),
                        ValorTotal = p.Itens.Sum(i => i.ValorLiquido) + p.ValorDesconto,
                        CreditoDebito = p.Itens.Sum(i => i.ValorLiquido - (i.ValorOriginal * i.Quantidade)),
                        Data = p.DataLancamento,
                        DataFaturado = p.DataFaturado,
                        FormaPagamento = p.FormaPagamento.Nome,
                        Bonificacao = string.IsNullOrEmpty(p.Bonificacao) || p.Bonificacao == "0" ? "Nao tem bonificaçao" : "Tem bonificaçao"
                    }).ToList();
            });
        }

        /// <summary>
        /// Gives the same filtering and row values as PedidosAgrupados, minus Observacao,
        /// ProductsIds and the payment name. References are loaded only through IncludeAll.
        /// </summary>
        public async Task<List<PedidosPorCliente>> PedidosOrderResume(FiltroConsulta filtroConsulta = null)
        {
            return await Task.Run(() =>
            {
                var colecao = _db.GetCollection<Pedidos>().IncludeAll();


                IEnumerable<Pedidos> pedidos = new List<Pedidos>();
                if (filtroConsulta != null && filtroConsulta.IsUseDateFilter)
                {
                    pedidos = colecao.Find(
                        Query.Between("DataLancamento",
                            filtroConsulta.DataInicial.Date,
                            filtroConsulta.DataFinal.Date.AddDays(1)
                            ), 0, int.MaxValue);
                }
                else
                {
                    pedidos = colecao.FindAll();

                }
                // Only the current company's orders pass, and each filter passes when it is
                // switched off or its field is empty.
                return pedidos
                    .Where(p => p.Empresa.Id == AuthService.Empresa.Id && (filtroConsulta == null || (
                                    (filtroConsulta.IsUseDateFilterFaturamento && p.DataFaturado >= filtroConsulta.DataInicialFaturamento.Date && p.DataFaturado <= filtroConsulta.DataFinalFaturamento.Date.AddDays(1)) ||
                                        !filtroConsulta.IsUseDateFilterFaturamento) &&
                                (filtroConsulta.Cliente != null && filtroConsulta.Cliente.Id == p.Cliente.Id || filtroConsulta.Cliente == null) &&
                                ((!string.IsNullOrEmpty(filtroConsulta.Cidade) && filtroConsulta.Cidade == p.Cliente.Cidade.Nome) || string.IsNullOrEmpty(filtroConsulta.Cidade)) &&
                                ((filtroConsulta.SomenteAtualizados && p.PedidoAtualizado) || !filtroConsulta.SomenteAtualizados) &&
                                ((filtroConsulta.SomenteBonificados == "Somente Vendas" && (p.Bonificacao == "Sem Bonificação" || string.IsNullOrEmpty(p.Bonificacao))) ||
                                 (filtroConsulta.SomenteBonificados == "Somente Bonificaçao" && p.Bonificacao != "Sem Bonificação" && !string.IsNullOrEmpty(p.Bonificacao)) ||
                                 filtroConsulta.SomenteBonificados == "Todos" || string.IsNullOrEmpty(filtroConsulta.SomenteBonificados))
                    ))
                    .Select(p => new PedidosPorCliente()
                    {
                        IdPedido = p.Id,
                        IdCliente = p.Cliente.Id,
                        Comanda = p.Comanda,
                        NomeCliente = p.Cliente.Nome,
                        Fantasia = p.Cliente.Fantasia,
                        ValorOriginal = p.Itens.Sum(i => i.ValorOriginal * i.Quantidade),
                        ValorTotal = p.Itens.Sum(i => i.ValorLiquido) + p.ValorDesconto,
                        CreditoDebito = p.Itens.Sum(i => i.ValorLiquido - (i.ValorOriginal * i.Quantidade)),
                        Data = p.DataLancamento,
                        DataFaturado = p.DataFaturado,
                        Bonificacao = string.IsNullOrEmpty(p.Bonificacao) || p.Bonificacao == "0" ? "Nao tem bonificaçao" : "Tem bonificaçao"
                    }).ToList();
            });
        }
        #endregion

        #region Relatorios

        /// <summary>
        /// Sums Total and counts the orders of the logged-in seller and company dated in the
        /// current month. When there are none, the result is an empty VendaTotais rather than null.
        /// </summary>
        public VendaTotais TotalVendasMensaisMesAtual()
        {
            var result = _db.GetCollection<Pedidos>()
                .Find(p => p.Vendedor.Id == AuthService.Usuario.Id && p.Empresa.Id == AuthService.Empresa.Id, 0, int.MaxValue)
                .OrderByDescending(p => p.Id)
                .GroupBy(p => new { p.DataLancamento.Year, p.DataLancamento.Month })
                .Where(p => p.Key.Month == DateTime.Now.Month && p.Key.Year == DateTime.Now.Year)
                .Select(p => new VendaTotais() { Valor = p.Sum(i => i.Total), Quantidade = p.Count() })
                .FirstOrDefault();
            return result ?? new VendaTotais();
        }

        /// <summary>
        /// Gives one row per year and month of the seller's orders with the summed Total. Mes holds
        /// only the month number, so the same month in two years gives two rows with the same
        /// label. Groups follow the first order met while reading by descending Id.
        /// </summary>
        public async Task<List<VendasPorMes>> TotalVendasMensais()
        {
            return await Task.Run( () =>
                _db.GetCollection<Pedidos>()
                .Find(p => p.Vendedor.Id == AuthService.Usuario.Id && p.Empresa.Id == AuthService.Empresa.Id, 0, int.MaxValue)
                .OrderByDescending(p=>p.Id)
                .GroupBy(p => new { p.DataLancamento.Year, p.DataLancamento.Month })
                .Select(p => new VendasPorMes { Mes = p.Key.Month.ToString(), Total = p.Sum(i => i.Total) }).ToList()
                );
        }

        #endregion

        #region vincularsalesiac
        /// <summary>
        /// Drops the whole orders collection; Config.LastIdPedido is left as it is.
        /// </summary>
        public void ClearAll()
        {
            _db.DropCollection(_db.GetCollection<Pedidos>().Name);
        }

        /// <summary>
        /// Downloads the orders changed on the server since Config.LastSyncPedidos for the
        /// logged-in company and seller, and merges each one into the local store. It matches a
        /// local order first by the server's Pedido number as local Id, then by SystemId. Matches
        /// flagged Devolvido are deleted; the rest are created if missing, overwritten with the
        /// server's fields and items, and saved through SalvarPedido. The downloaded list is
        /// returned.
        /// </summary>
        public async Task<List<PedidoRequest>> UpdatePedidosFromWebService()
        {
            var requestOptions = new HttpRequestOptions()
            {
                Url = $"{Config.WebServiceUrl}VendasMobile.wso/ExportaPedidos/JSON/?" +
                      $"iNroFil={AuthService.Empresa.Id}&iNroPed=0" +
                      $"&iVendedorId={AuthService.Usuario.Id}" +
                      $"&dtUltAlt={Config.LastSyncPedidos:yyyy-MM-ddTHH:mm:ss}"
            };

            var pedidos = await _httpService.Get<List<PedidoRequest>>(requestOptions);

            foreach (var item in pedidos)
            {
                var pedido = _db.GetCollection<Pedidos>().FindById(item.Pedido);

                if (pedido == null)
                {
                    pedido = _db.GetCollection<Pedidos>().FindOne(p => p.SystemId == item.SystemId);
                }

                // An "S" flag, in either case, deletes the matching local order directly, so its
                // stock is not restored, and moves on.
                if (item.Devolvido.ToUpper() == "S")
                {
                    if (pedido != null) _db.GetCollection<Pedidos>().Delete(pedido.Id);
                    continue;
                }

                if (pedido == null)
                {
                    // Orders created from the server start as synced and take the next local Id.
                    pedido = new Pedidos() { IsSync = true };
                    if (pedido.Id == 0)
                    {
                        Config.LastIdPedido++;
                        pedido.Id = Config.LastIdPedido;
                    }
                }

                // Only the Ids are set, so the reference objects on a new Pedidos must already
                // exist.
                pedido.Cliente.Id = item.Cliente;
                pedido.Empresa.Id = item.Empresa;
                pedido.FormaPagamento.Id = item.Condicao;
                pedido.Vendedor.Id = item.Vendedor;
                pedido.Observacao = item.Observacoes;
                pedido.PedidoAtualizado = true;
                pedido.SystemId = item.SystemId;
                pedido.DataEntrega = item.Entrega;
                // The emission date serves as both billing and launch date. When it is set,
                // SalvarPedido keeps it instead of stamping the current time.
                pedido.DataFaturado = item.Emissao;
                pedido.DataLancamento = item.Emissao;

                pedido.Itens = item.Itens.Select(i => new Itens()
                {
                    Id = i.Item,
                    // The stored product is taken, so the stock update below works on its prices
                    // and does not overwrite it with an empty one.
                    Produto = _db.GetCollection<Produtos>().FindById(i.Codigo) ?? new Produtos
                    {
                        Id = i.Codigo
                    },
                    Quantidade = i.Qtd,
                    ValorUnitario = i.VlrUnitario,
                    TipoDesconto = i.PercDesconto != 0 ? TipoValor.Porcentagem : TipoValor.Valor,
                    Desconto = i.PercDesconto != 0 ? i.PercDesconto : i.VlrDesconto,
                    ValorLiquido = i.VlrLiquido,
                    ValorTotal = i.VlrTotal,
                    ValorOriginal = i.VlrProduto
                }).ToList();

                // Orders are saved one at a time, so a failure partway through keeps those already
                // saved.
                await SalvarPedido(pedido);
            }

            return pedidos;
        }

        /// <summary>
        /// Moves LastSyncPedidos to now only when the download finished. Any exception is swallowed
        /// and reported as false, so the next sync asks again from the old date.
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
        /// Returns the customer's most recent order by DataLancamento, or null when there is none.
        /// </summary>
        public Pedidos LastOrderByCliente(int clientId)
        {

            return _db.GetCollection<Pedidos>()
                .Find(p => p.Cliente.Id == clientId,0,int.MaxValue)
                .OrderByDescending(p => p.DataLancamento).FirstOrDefault();
        }

        /// <summary>
        /// Fetches one server order by number and stores it as a new local order with a fresh Id,
        /// even if a copy already exists here. It stays unsynced and not marked as updated, belongs
        /// to the logged-in seller, and is saved through SalvarPedido, which deducts stock. Only
        /// the first order in the reply is used, and false means nothing came back.
        /// </summary>
        public async Task<bool> ImportarPedido(int pedidoId)
        {
            PedidoRequest pedido  = null;
            Pedidos pedidos = null;
            var requestOptions = new HttpRequestOptions()
            {
                Url = $"{Config.WebServiceUrl}VendasMobile.wso/ExportaPedidos/JSON/?" +
                      $"iNroFil={AuthService.Empresa.Id}&iNroPed={pedidoId}" +
                      $"&iVendedorId={AuthService.Usuario.Id}"
            };

            var pedidos_aux = await _httpService.Get<List<PedidoRequest>>(requestOptions);

            if(pedidos_aux?.Count > 0)
            {
                pedido = pedidos_aux[0];
                pedidos = new Pedidos();
                Config.LastIdPedido++;
                pedidos.Id = Config.LastIdPedido;

                pedidos.Cliente.Id = pedido.Cliente;
                pedidos.Empresa.Id = pedido.Empresa;
                pedidos.FormaPagamento.Id = pedido.Condicao;
                pedidos.Vendedor.Id = AuthService.Usuario.Id;
                pedidos.Observacao = pedido.Observacoes;
                pedidos.PedidoAtualizado = false;
                pedidos.IsSync = false;
                pedidos.SystemId = pedido.SystemId;
                pedidos.DataLancamento = pedido.Emissao;
                pedidos.DataEntrega = pedido.Entrega;
                pedidos.Itens = pedido.Itens.Select(i => new Itens()
                {
                    Id = i.Item,
                    // The stored product is taken, so the stock update below works on its prices
                    // and does not overwrite it with an empty one.
                    Produto = _db.GetCollection<Produtos>().FindById(i.Codigo) ?? new Produtos
                    {
                        Id = i.Codigo
                    },
                    Quantidade = i.Qtd,
                    ValorUnitario = i.VlrUnitario,
                    TipoDesconto = i.PercDesconto != 0 ? TipoValor.Porcentagem : TipoValor.Valor,
                    Desconto = i.PercDesconto != 0 ? i.PercDesconto : i.VlrDesconto,
                    ValorLiquido = i.VlrLiquido,
                    ValorTotal = i.VlrTotal,
                    ValorOriginal = i.VlrProduto
                }).ToList();

                await SalvarPedido(pedidos);

                return true;
            }



            return false;
        }
        #endregion
        }
    }
