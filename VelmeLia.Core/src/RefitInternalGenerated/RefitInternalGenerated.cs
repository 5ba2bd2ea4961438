/*
 * Services for a sales app that copy reference data and clients from a web service into LiteDB
 * collections, send locally created clients back, and report which data is due for syncing. Most
 * typed services derive from ServiceData: they map its LastSync date onto a static Config field
 * and fetch their lists through HttpService, which runs a plain GET or POST with a connectivity
 * check and a per-request timeout. Client and goal endpoints go instead through
 * CommunicationServices, which builds a Refit client wrapped in CommunicationRequest to apply a
 * timeout and convert failures. AuthService keeps the logged-in seller and company in static
 * properties that AlertService, ClientesService and GoalService read, so a login must set them
 * before those calls and Sair clears them.
 */
namespace VelmeLia.Core.RefitInternalGenerated
{
    #pragma warning disable
    
    /// <summary>
    /// Marker attribute allowed on classes, structs, interfaces, enums, delegates, constructors,
    /// methods, properties, fields and events, excluded from coverage, with two boolean flags that
    /// can be set as named arguments.
    /// </summary>
    [global::System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    [global::System.AttributeUsage(global::System.AttributeTargets.Class | global::System.AttributeTargets.Constructor | global::System.AttributeTargets.Delegate | global::System.AttributeTargets.Enum | global::System.AttributeTargets.Event | global::System.AttributeTargets.Field | global::System.AttributeTargets.Interface | global::System.AttributeTargets.Method | global::System.AttributeTargets.Property | global::System.AttributeTargets.Struct)]
    sealed class PreserveAttribute : global::System.Attribute
    {
        public bool AllMembers;
        public bool Conditional;
    }
}
namespace VelmeLia.Core.Services
{
    using System;
    using System.Linq;

	/// <summary>
	/// Answers yes/no questions about pending synchronisation: whether each cached catalogue has
	/// not yet been synced today, whether the current seller has unsent orders, and whether locally
	/// created clients are waiting to be uploaded.
	/// </summary>
	public class AlertService
    {
        private PedidosService _pedidosService;
        private ClientesService _clientesService;

        public AlertService(PedidosService pedidosService, ClientesService clientesService)
        {
            _pedidosService = pedidosService;
            _clientesService = clientesService;
        }

        public bool IsSincProdutos()
        {
            // Compares calendar days only, so a sync at any time yesterday yields true and any
            // sync earlier today yields false.
            return Models.Config.LastSyncProduto.Date < DateTime.Now.Date;
        }

        public bool IsSincClientes()
        {
            // The DateTime.MinValue written by ClientesService.ResetLastSyncDate also yields true
            // here.
            return Models.Config.LastSyncCliente.Date < DateTime.Now.Date;
        }

        public bool IsSincFormaPag()
        {
            return Models.Config.LastSyncFormaPagamento.Date < DateTime.Now.Date;
        }

        public bool IsSincPedidos()
        {
            // Counts orders not yet synced that belong to the logged-in seller and the selected
            // company and have no Comanda, so AuthService.Usuario and AuthService.Empresa must
            // both be non-null before this is called.
            var pedidosPendentes = _pedidosService.Get(p => !p.IsSync && p.Vendedor.Id == AuthService.Usuario.Id && p.Empresa.Id == AuthService.Empresa.Id && string.IsNullOrEmpty(p.Comanda));
            // The null-conditional turns a null result into false instead of an exception.
            return pedidosPendentes?.Count > 0;
        }

        public bool IsSincClientesNovos()
        {
            // True as soon as one client carries IsClienteNovo, the flag that
            // ClientesService.Create sets and SendNewClients clears.
            return _clientesService.List(c => c.IsClienteNovo).Count() > 0;
        }
    }
}
namespace VelmeLia.Core.Services
{
    /// <summary>
    /// Session state in static properties, shared by every service instance in the process.
    /// </summary>
    public class AuthService
    {
        public static Models.Databases.Vendedor Usuario { get; set; }

        public static Database.Collections.Empresas Empresa { get; set; }

        /// <summary>
        /// After logout, calls that read Usuario.Id or Empresa.Id must wait until a new login sets
        /// both again.
        /// </summary>
        public static void Sair()
        {
            Usuario = null;
            Empresa = null;
        }
    }
}
namespace VelmeLia.Core.Services
{
    using LiteDB;
    using Models;
    using VelmeLia.Core.Models.Databases;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// The LastSync override ties the base class's sync date to Config.LastSyncBancos, and
    /// GetDataWebService supplies the remote list.
    /// </summary>
    public class BancoService : ServiceData<Database.Collections.Bancos>
    {
        protected override System.DateTime LastSync { get => Config.LastSyncBancos; set => Config.LastSyncBancos = value; }

        public BancoService(LiteDatabase db, HttpService httpService) : base(db, httpService)
        {
        }

        protected override async Task<List<Database.Collections.Bancos>> GetDataWebService()
        {
            var request = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/SyncBancos/JSON/"
            };

            // Goes through HttpService, so it fails with NotInternetConnectionException when
            // offline and with BadHttpResponseException on a timeout or a non-success status.
            return await _httpService.Get<List<Database.Collections.Bancos>>(request);
        }
    }
}
namespace VelmeLia.Core.Services
{
    using LiteDB;
    using Models;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Same pattern as BancoService, with Config.LastSyncCidade as the sync date and the city
    /// endpoint as the source.
    /// </summary>
    public class CidadesServices : ServiceData<Database.Collections.Cidades>
    {
        protected override System.DateTime LastSync { get => Config.LastSyncCidade; set => Config.LastSyncCidade = value; }

        public CidadesServices(LiteDatabase db, HttpService httpService) : base(db, httpService)
        {
        }

        protected override async Task<List<Database.Collections.Cidades>> GetDataWebService()
        {
            var request = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/CarregarCidades/JSON/"
            };

            return await _httpService.Get<List<Database.Collections.Cidades>>(request);
        }
    }
}
namespace VelmeLia.Core.Services
{
    using System;
    using System.Linq;
    using System.Linq.Expressions;
    using Microsoft.AppCenter.Crashes;
    using LiteDB;
    using System.Threading.Tasks;
    using System.Collections.Generic;
    using Models;
    using Database.Collections;
    using Interfaces;
    using Endpoints.Interfaces;
    using Exceptions;
    using Xamarin.Essentials;

    /// <summary>
    /// Client cache with paging views, the local recomputation of each client's last sale in the
    /// month, upload of new clients, and a CNPJ lookup.
    /// </summary>
    public class ClientesService : ServiceData<Clientes>, ICacheable, ICrudData<Clientes>
    {
        private PedidosService _pedidosService;
        public string CacheName => "new_lastSync_cliente";
        protected override DateTime LastSync { get => Config.LastSyncCliente; set => Config.LastSyncCliente = value; }

        private ICommunicationServices _communicationServices;

        public ClientesService(LiteDatabase db, PedidosService pedidosService, HttpService httpService, ICommunicationServices communicationServices) : base(db, httpService)
        {
            _pedidosService = pedidosService;
            _communicationServices = communicationServices;
        }

        /// <summary>
        /// Each returned client also gets an order lookup for IsBuyedInMonth, and that lookup runs
        /// only as the lazy sequence is enumerated; page 0 is the default and returns the first 30
        /// matches.
        /// </summary>
        public IEnumerable<ClientePlp> ListViewPagination(Expression<Func<Clientes, bool>> predicate, int page = 0)
        {
            // Pages hold 30 matching clients each, so page 2 skips 60 and returns clients 61 to 90.
            return _db.Find(predicate).Skip(30 * page).Take(30).Select(p =>
            {
                return new ClientePlp(p)
                {
                    IsBuyedInMonth = _pedidosService.ExistClientePedidosNoMes(p.Id)
                };
            });
        }

        public IEnumerable<ClientePlp> ListView(Expression<Func<Clientes, bool>> predicate, int page = 0)
        {
            // Same paging and per-client order lookup as ListViewPagination.
            return _db.Find(predicate).Skip(30 * page).Take(30).Select(p =>
            {
                return new ClientePlp(p)
                {
                    IsBuyedInMonth = _pedidosService.ExistClientePedidosNoMes(p.Id)
                };
            });
        }

        public IEnumerable<ClientePlp> ListView(Expression<Func<Clientes, bool>> predicate)
        {
            // Returns every match with no paging and IsBuyedInMonth fixed to false, so no order
            // lookups happen.
            return _db.Find(predicate, 0, int.MaxValue).Select(p =>
            {
                var clientePlp = new ClientePlp(p)
                {
                    IsBuyedInMonth = false
                };

                return clientePlp;
            });
        }

        /// <summary>
        /// Rebuilds UltimaVenda for the current month from this month's orders, first clearing any
        /// value inside the month and then raising it to each client's latest order date.
        /// </summary>
        public void UpdateLastOrderInMonth()
        {
            var today = DateTime.Today;
            // These are the month bounds. DaysInMonth gives the last day, for example 30 for a
            // 30-day month. The upper bound is the last instant of that day.
            var primeiroDiaDoMes = new DateTime(today.Year, today.Month, 1);
            var ultimoDiaDoMes = new DateTime(today.Year, today.Month, DateTime.DaysInMonth(today.Year, today.Month)).AddDays(1).AddTicks(-1);

            var pedidos = _pedidosService.Get(p => p.DataLancamento >= primeiroDiaDoMes && p.DataLancamento <= ultimoDiaDoMes);

            // The lazy Select runs only when Update enumerates it, so the reset to
            // DateTime.MinValue happens inside that call; clients whose UltimaVenda falls in an
            // earlier month are left as they are.
            var clientesComUltimaVendaNoMesOld = _db.Find(c => c.UltimaVenda >= primeiroDiaDoMes
                                                  && c.UltimaVenda <= ultimoDiaDoMes, 0, int.MaxValue).Select(c =>
                                                  {
                                                      c.UltimaVenda = new DateTime();
                                                      return c;
                                                  });
            _db.Update(clientesComUltimaVendaNoMesOld);


            // Example: a client with UltimaVenda on day 3 and orders on days 5 and 12 is reset to
            // MinValue, then raised to day 5, then to day 12.
            foreach (var pedido in pedidos)
            {
                // Orders whose client is not in the local collection are skipped.
                var cliente = _db.FindById(pedido.Cliente.Id);
                // The less-than test leaves each client at its latest order date whatever order
                // the orders come back in.
                if (cliente != null && cliente.UltimaVenda < pedido.DataLancamento)
                {
                    cliente.UltimaVenda = pedido.DataLancamento;
                    _db.Update(cliente);
                }
            }
        }

        /// <summary>
        /// Whole collection without a predicate, and with IsBuyedInMonth fixed to false.
        /// </summary>
        public IEnumerable<ClientePlp> ListView()
        {
            return _db.FindAll().Select(p =>
            {
                var clientePlp = new ClientePlp(p)
                {
                    IsBuyedInMonth = false
                };

                return clientePlp;
            });
        }

        /// <summary>
        /// The date is sent as a four-digit-year, month, day string; the call goes through
        /// CommunicationRequest, so it needs a connection and is limited to 60 seconds.
        /// </summary>
        public Task<IEnumerable<Clientes>> ListAllFromWebService(DateTime date)
        {
            return _communicationServices.Build<IClienteEndpoint>(Config.WebServiceUrl).Call<IEnumerable<Clientes>>(e =>
            {
                return e.List(date.ToString("yyyy-MM-dd"));
            });
        }

        public void ResetLastSyncDate()
        {
            // With DateTime.MinValue, the next CachedData asks for clients from the earliest date,
            // and AlertService.IsSincClientes returns true.
            Config.LastSyncCliente = new DateTime();
        }

        protected override Task<List<Clientes>> GetDataLocal(bool isIncludeAll = true)
        {
            // Only active clients are included.
            return Task.Run(() =>
            {
                return List(c => c.IsAtivo).ToList();
            });
        }

        /// <summary>
        /// Same check as AlertService.IsSincClientesNovos.
        /// </summary>
        public bool HaveNewClients => List(c => c.IsClienteNovo).Count() > 0;

        /// <summary>
        /// Sends every client flagged new in one request, then uses the server's reply to clear the
        /// flag and, where the server gave another id, moves the client and its orders to that id.
        /// </summary>
        public async Task SendNewClients()
        {
            var newClients = this.List(c => c.IsClienteNovo);
            var clienteRequest = new ClienteRequest(newClients);
            var result = await _communicationServices.Build<IClienteEndpoint>(Config.WebServiceUrl).Call(e =>
            {
                return e.Create(clienteRequest);
            });

            foreach (var clienteSincronizado in result)
            {
                // Replies are matched back through AppId, the id the app used; replies with no
                // matching local client are ignored.
                var oldCliente = newClients.FirstOrDefault(c => c.Id == clienteSincronizado.AppId);
                if (oldCliente != null)
                {
                    if (oldCliente.Id != clienteSincronizado.SistemaId)
                    {
                        var oldId = oldCliente.Id;
                        var newId = clienteSincronizado.SistemaId;

                        // The client is inserted under the new id before the old record is
                        // deleted, and orders are moved in between, so at every step the orders
                        // point to an existing client.
                        oldCliente.Id = newId;
                        oldCliente.IsClienteNovo = false;

                        //insere o cliente que teve o id alterado
                        _db.Insert(oldCliente);

                        //altera o id do cliente nos pedidos
                        await _pedidosService.UpdateClientesPedido(oldId, newId);

                        //deleta o cliente com o id antigo
                        _db.Delete(oldId);
                    }
                    else
                    {
                        oldCliente.IsClienteNovo = false;
                        _db.Update(oldCliente);
                    }
                }
            }

            // Stamped even when the reply is empty.
            Config.LastSyncNovosClientes = DateTime.Now;
        }

        /// <summary>
        /// Requires AuthService.Usuario to be set and item.Vendedores to be non-null; the current
        /// seller is attached and the client is flagged for upload.
        /// </summary>
        public override Clientes Create(Clientes item)
        {
            item.Vendedores.Add(new Vendedores()
            {
                Id = AuthService.Usuario.Id
            });

            item.IsClienteNovo = true;

            // The Count guard keeps Max from running on an empty collection; existing ids 5 and 9
            // give a new id of 10, and an empty collection gives 1.
            var maxId = _db.Count() == 0 ? 0 : _db.Max(c => c.Id);

            item.Id = maxId + 1;
            
            return base.Create(item);
        }

        public async Task CachedData()
        {
            // Only changes since the stored client sync date are requested.
            var result = await ListAllFromWebService(Config.LastSyncCliente);
            await CachedData(result.ToList());

            // Runs after caching, so newly stored clients also get UltimaVenda recomputed from
            // this month's orders.
            UpdateLastOrderInMonth();
        }

        public void ClearCache()
        {
            // Dropping the collection and resetting the date makes the next CachedData fetch every
            // client from the earliest date.
            DatabaseService.DropCollection(nameof(Clientes));
            ResetLastSyncDate();
        }

        public async Task<CnpjResult> ConsultaCNPJ(string cnpj)
        {
            // The CNPJ is appended directly, so CnpjServiceUrl must end where the number belongs.
            var url = $"{Config.CnpjServiceUrl}{cnpj}";
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                return await _httpService.Get<CnpjResult>(new HttpRequestOptions()
                {
                    Url = url
                });
            }
            else
            {
                throw new NotInternetConnectionException();
            }
        }
    }
}
namespace VelmeLia.Core.Services
{
    using Exceptions;
    using Newtonsoft.Json;
    using Interfaces;
    using Refit;
    using Services.Interfaces;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Threading;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    /// <summary>
    /// Wraps one Refit-generated client of interface T and runs calls against it with a
    /// connectivity check, a 60 second limit and exception conversion.
    /// </summary>
    public class CommunicationRequest<T> : ICommunicationRequest<T>
    {
        private T _request;

        public CommunicationRequest(T request)
        {
            _request = request;
        }

        private bool _isOnline { get => Connectivity.NetworkAccess == NetworkAccess.Internet; }

        /// <summary>
        /// The connectivity and null checks come before the try block, so their exceptions reach
        /// the caller unchanged.
        /// </summary>
        public async Task<U> Call<U>(Func<T, Task<U>> apiAction)
        {
            if (!_isOnline)
            {
                throw new NotInternetConnectionException();
            }

            if (apiAction == null)
            {
                throw new Exception("A função da api é nula");
            }

            try
            {
                var cancellationTokenSource = new CancellationTokenSource();
                var cancellationToken = cancellationTokenSource.Token;

                var task = Task.Run(() =>
                {
                    return apiAction(_request);
                }, cancellationToken);

                // WaitAny returns -1 when 60 seconds pass without completion, and that becomes a
                // RequestTimeout BadHttpResponseException.
                if (Task.WaitAny(new[] { task }, TimeSpan.FromSeconds(60)) < 0)
                {
                    cancellationTokenSource.Cancel();
                    throw new BadHttpResponseException(System.Net.HttpStatusCode.RequestTimeout, "Cancelado por timeout, por favor tente novamente mais tarde");
                }
                else
                {
                    // GetResult rethrows the task's own exception instead of an
                    // AggregateException, so the catch blocks below see ApiException and
                    // BadHttpResponseException directly.
                    return task.GetAwaiter().GetResult();
                }
            }
            catch (BadHttpResponseException ex)
            {
                // Re-created with the same status and message.
                throw new BadHttpResponseException(ex.StatusCode, ex.Message);
            }
            catch (ApiException ex)
            {
                // Refit's ApiException carries the response body; it is parsed as ErrorResponse
                // JSON and attached to HttpResponseException together with the request, method,
                // status, reason and headers.
                var errorResponse = JsonConvert.DeserializeObject<Models.ErrorResponse>(ex.Content);
                throw new HttpResponseException(ex.RequestMessage, ex.HttpMethod, ex.StatusCode,
                    ex.ReasonPhrase, ex.Headers, errorResponse);
            }
            catch (Exception)
            {
                // Any other exception is replaced with a generic internal-error message, and the
                // original is dropped.
                throw new Exception("Houve um erro interno");
            }
        }
    }
}
namespace VelmeLia.Core.Services
{
    using Exceptions;
    using Interfaces;
    using Models;
    using Refit;
    using Services.Interfaces;
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;

    /// <summary>
    /// Builds Refit clients for endpoint interfaces after checking the base URL.
    /// </summary>
    public class CommunicationServices : ICommunicationServices
    {
        public ICommunicationRequest<T> Build<T>(string url)
        {
            Uri uri;
            // Only absolute URLs with the http or https scheme are accepted.
            var isValidUrl = !string.IsNullOrEmpty(url) && Uri.TryCreate(url, UriKind.Absolute, out uri) &&
                             (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);

            // The empty case is checked first, so null or empty gives "URL vazia", while an ftp
            // address or a relative path gives "URL Invalida".
            if (string.IsNullOrEmpty(url))
            {
                throw new BaseException("URL vazia");
            }

            if (!isValidUrl)
            {
                throw new BaseException("URL Invalida");
            }

            // The HttpClient timeout and the CommunicationRequest wait are both 60 seconds.
            var client = new HttpClient
            {
                Timeout = TimeSpan.FromSeconds(60),
                BaseAddress = new Uri(url)
            };

            // RestService.For generates an implementation of T whose calls resolve against
            // BaseAddress and use Newtonsoft.Json for bodies.
            var api = RestService.For<T>(client, new RefitSettings(new NewtonsoftJsonContentSerializer()));
            return new CommunicationRequest<T>(api);
        }
        
        public ICommunicationRequest<T> Build<T>()
        {
           // Uses the configured web service URL as the base.
           return Build<T>(Config.WebServiceUrl);
        }
    }
}
namespace VelmeLia.Core.Services
{
    using VelmeLia.Core.Helpers;
    using Models;
    using Polly;
    using VelmeLia.Core.Models.Databases;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Fetches a seller's route through HttpService, with retries.
    /// </summary>
    public class DataService : IDataService
    {
        Polly.Retry.AsyncRetryPolicy _asyncRetryPolicy;
        HttpService _httpService;

        public DataService(HttpService httpService)
        {
            _httpService = httpService;
            _asyncRetryPolicy = CreatePolicy();
        }

        private Polly.Retry.AsyncRetryPolicy CreatePolicy()
        {
            // Retries any exception up to five times after the first attempt, waiting 2^n seconds
            // before retry n: 2, 4, 8, 16 and 32 seconds, 62 seconds of waiting across six
            // attempts.
            return Polly.Policy.Handle<System.Exception>().WaitAndRetryAsync(5, retryAttempt => System.TimeSpan.FromSeconds(System.Math.Pow(2, retryAttempt)));
        }

        public Task<List<Rota>> GetRotaAsync(int idVendedor)
        {
            // Each attempt builds a new request with its own 12 second limit, so the worst case is
            // six timeouts plus 62 seconds of waits, about 134 seconds; offline
            // NotInternetConnectionException is retried as well.
            return _asyncRetryPolicy.ExecuteAsync(async () =>
            {
                var request = new HttpRequestOptions()
                {
                    Timeout = 12, //segundos
                    Url = Config.WebServiceUrl + $"VendasMobile.wso/EnviaRota/JSON/?iVendedorId={idVendedor.ToString()}"
                };

                return await _httpService.Get<List<Rota>>(request);
            });
        }
    }
}
namespace VelmeLia.Core.Services
{
    using LiteDB;
    using Models;
    using VelmeLia.Core.Helpers;
    using VelmeLia.Core.Interfaces;
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Threading.Tasks;
    using Xamarin.Essentials;

    /// <summary>
    /// Company cache that also downloads each company's logo into the device cache and switches the
    /// session company.
    /// </summary>
    public class EmpresaService : ServiceData<Database.Collections.Empresas>
    {
        IFileManager _fileManager;

        protected override System.DateTime LastSync { get => Config.LastSyncEmpresa; set => Config.LastSyncEmpresa = value; }

        public EmpresaService(HttpService httpService, LiteDatabase db, IFileManager fileManager) : base(db, httpService)
        {
            _fileManager = fileManager;
        }

        protected override async Task<List<Database.Collections.Empresas>> GetDataWebService()
        {
            var request = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/CarregaFilial/JSON/",
                Timeout = 4 //segundos
            };

            return await _httpService.Get<List<Database.Collections.Empresas>>(request);
        }

        /// <summary>
        /// Each failure is reported through AppCenter and the loop moves on to the next company.
        /// </summary>
        public async Task DownloadLogos()
        {
            var empresas = await Get(false);
            foreach (var empresa in empresas)
            {
                if (!string.IsNullOrEmpty(empresa.Logotipo))
                {
                    //Caminho da imagem no dispositivo
                    var cacheDirectory = Path.GetFullPath(FileSystem.CacheDirectory);
                    // GetFullPath resolves any ".." segments in Logotipo, so the check below sees
                    // where the file would actually be written.
                    var logotipoPath = Path.GetFullPath(Path.Combine(cacheDirectory, empresa.Logotipo));

                    // An entry that resolves outside the cache directory is reported and skipped
                    // without downloading.
                    if (!IsInsideDirectory(logotipoPath, cacheDirectory))
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception($"Caminho de imagem invalido: {empresa.Logotipo}"));
                        continue;
                    }

                    //Caminho da imagem no web service
                    var logotipoWebPath = Config.WebServiceUrl + empresa.Logotipo;

                    // The file is fetched from the web service URL joined with the same relative
                    // Logotipo and saved to the resolved local path; a false from SaveFile is
                    // reported.
                    if (!FileHelper.SaveFile(await FileHelper.DownloadFile(logotipoWebPath), logotipoPath))
                    {
                        Microsoft.AppCenter.Crashes.Crashes.TrackError(new Exception($"Não foi possivel fazer o download da imagem: {logotipoWebPath}"));
                    }
                }
            }
        }

        /// <summary>
        /// The trailing separator stops a sibling from matching by prefix: with directory
        /// "/c/cache", root is "/c/cache/", so "/c/cache2/x.png" fails while "/c/cache/x.png"
        /// passes; the comparison is case-sensitive.
        /// </summary>
        private static bool IsInsideDirectory(string path, string directory)
        {
            var root = directory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return path.StartsWith(root, StringComparison.Ordinal);
        }

        public void TrocarEmpresa(Database.Collections.Empresas empresa)
        {
            // Changes which orders AlertService.IsSincPedidos counts.
            AuthService.Empresa = empresa;
        }
    }
}
namespace VelmeLia.Core.Services
{
    using LiteDB;
    using Models;
    using System.Collections.Generic;
    using System.Threading.Tasks;

    /// <summary>
    /// Same pattern as BancoService, with Config.LastSyncFormaPagamento as the sync date and the
    /// payment endpoint as the source.
    /// </summary>
    public class FormasPagamentoService : ServiceData<Database.Collections.FormaPagamento>
    {
        protected override System.DateTime LastSync { get => Config.LastSyncFormaPagamento; set => Config.LastSyncFormaPagamento = value; }

        public FormasPagamentoService(LiteDatabase db, HttpService httpService) : base(db, httpService)
        {
        }

        protected override async Task<List<Database.Collections.FormaPagamento>> GetDataWebService()
        {
            var request = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/CarregarPagamentos/JSON/"
            };

            return await _httpService.Get<List<Database.Collections.FormaPagamento>>(request);
        }
    }
}
namespace VelmeLia.Core.Services
{
    using Models;
    using System;
    using System.Linq;
    using LiteDB;
    using System.Threading.Tasks;
    using Database.Collections;
    using Endpoints.Interfaces;
    using Interfaces;

    /// <summary>
    /// Built without HttpService; goals arrive through the Refit goal endpoint and are stored by
    /// month and year.
    /// </summary>
    public class GoalService : ServiceData<Goal>
    {
        private ICommunicationServices _communicationServices;

        public GoalService(LiteDatabase db, ICommunicationServices communicationServices) : base(db)
        {
            _communicationServices = communicationServices;
        }

        public async Task CachedData()
        {
            // AuthService.Usuario must be set; the goal is requested for that seller.
            var vendedorId = AuthService.Usuario.Id;

            var meta = await _communicationServices.Build<IGoalEndpoint>(Config.WebServiceUrl)
                                   .Call(a => a.Get(vendedorId));
                                    
            CreateOrUpdate(meta);
        }

        public Goal GetGoal()
        {
            int month = DateTime.Now.Month,
                year = DateTime.Now.Year;

            // Matches the month and year of the local clock; LiteDB's FindOne gives null when no
            // goal for this month is stored.
            return _db.FindOne(g => g.Month == month && g.Year == year);
        }

    }
}
namespace VelmeLia.Core.Services
{
    using HttpRequestOptions = VelmeLia.Core.Models.HttpRequestOptions;
    using VelmeLia.Core.Interfaces;
    using System;
    using System.Net;
    using System.Net.Http;
    using System.Text;
    using System.Threading.Tasks;
    using Exceptions;
    using LiteDB;
    using Models;
    using Newtonsoft.Json;
    using Xamarin.Essentials;

    /// <summary>
    /// Runs single JSON GET or POST calls with a new HttpClient each time, either awaited or
    /// through success and error callbacks.
    /// </summary>
    public class HttpService : IHttpService
    {
        public async Task<T> Get<T>(HttpRequestOptions request)
        {
            return await CallRequest<T>(request, HttpMethod.Get);
        }

        /// <summary>
        /// async void, so callers cannot await it; the result goes to success, and any exception
        /// goes to error, including one thrown by success itself, since success runs inside the
        /// try.
        /// </summary>
        public async void Get<T>(HttpRequestOptions request, Action<T> success, Action<Exception> error)
        {
            try
            {
                var result = await Get<T>(request);
                success(result);
            }
            catch (Exception e)
            {
                error(e);
            }
        }

        public async Task<T> Post<T>(HttpRequestOptions request)
        {
            return await CallRequest<T>(request, HttpMethod.Post);
        }

        public async void Post<T>(HttpRequestOptions request, Action<T> success, Action<Exception> error)
        {
            try
            {
                var result = await Post<T>(request);
                success(result);
            }
            catch (Exception e)
            {
                error(e);
            }
        }

        private async Task<T> CallRequest<T>(HttpRequestOptions request, HttpMethod method)
        {
            // The whole request runs on a thread-pool thread because it blocks on WaitAny and on
            // Result.
            return await Task.Run(() =>
            {
                if (Connectivity.NetworkAccess == NetworkAccess.Internet)
                {
                    var httpHandler = new HttpClientHandler();

                    using (var httpClient = new HttpClient(httpHandler))
                    {
                        var cancellationTokenSource = new System.Threading.CancellationTokenSource();
                        HttpResponseMessage response = null;
                        System.Threading.Tasks.Task<HttpResponseMessage> taskResponse = null;

                        if (method == HttpMethod.Get)
                        {
                            // Only GET receives the cancellation token that the timeout branch
                            // cancels.
                            taskResponse = httpClient.GetAsync(request.Url, cancellationTokenSource.Token);
                        }
                        else if (method == HttpMethod.Post)
                        {
                            // POST sends request.Parameters serialised as a UTF-8 JSON body.
                            var postContentString = JsonConvert.SerializeObject(request.Parameters);
                            var postContent = new StringContent(postContentString, Encoding.UTF8, "application/json");
                            taskResponse = httpClient.PostAsync(request.Url, postContent);
                        }

                        // Only a method other than GET or POST leaves taskResponse null and
                        // reaches this throw.
                        if(taskResponse == null)
                        {
                            throw new BadHttpResponseException(System.Net.HttpStatusCode.RequestTimeout, "Cancelado por timeout");
                        }

                        // request.Timeout is in seconds; with 4, WaitAny returns -1 after four
                        // seconds and a RequestTimeout exception follows.
                        if (System.Threading.Tasks.Task.WaitAny(new[] { taskResponse }, TimeSpan.FromSeconds(request.Timeout)) < 0)
                        {
                            cancellationTokenSource.Cancel();
                            throw new BadHttpResponseException(System.Net.HttpStatusCode.RequestTimeout, "Cancelado por timeout");
                        }

                        response = taskResponse.GetAwaiter().GetResult();
                        if (response.IsSuccessStatusCode)
                        {
                            // The body is read synchronously and deserialised from JSON into T.
                            return JsonConvert.DeserializeObject<T>(response?.Content?.ReadAsStringAsync()?.Result);
                        }
                        else
                        {
                            // A non-success response carries its status code in the exception.
                            throw new BadHttpResponseException(response.StatusCode);
                        }
                    }
                }
                else
                {
                    // No request is attempted without internet access.
                    throw new NotInternetConnectionException();
                }
            });
        }
    }
}
