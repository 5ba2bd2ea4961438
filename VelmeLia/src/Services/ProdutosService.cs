/*
 * Loads products from a LiteDB collection and from the web service through the ServiceData base,
 * and downloads product images into local files. The base's sync time is kept in
 * Config.LastSyncProduto. That same value fills the dtSincroniza parameter of the web request, so
 * only products changed since the last sync are requested. Get returns only products priced for
 * the current company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Prism.Services;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using VelmeLia.Database.Models;
using VelmeLia.Utils;

namespace VelmeLia.Services
{
    public class ProdutosService : ServiceData<Produtos>
    {
        private EmpresaService _empresaService;
        
        protected override DateTime LastSync { get => Config.LastSyncProduto;  set => Config.LastSyncProduto = value;}

        public ProdutosService(LiteDatabase db, Core.Services.HttpService httpService, EmpresaService empresaService) : base(db, httpService)
        {
            _empresaService = empresaService;
        }

        /// <summary>
        /// Runs the LiteDB read on a worker thread. With isIncludeAll it also resolves references,
        /// including the Empresa of each price.
        /// </summary>
        protected override Task<List<Produtos>> GetDataLocal(bool isIncludeAll = true)
        {
            return Task.Run(() =>
            {
                if (!isIncludeAll)
                    return _db.FindAll().ToList();
                else
                    return _db.IncludeAll().Include(p => p.Precos.Select(pr => pr.Empresa)).FindAll().ToList();
            });
           
        }

        /// <summary>
        /// Asks for products changed since LastSyncProduto, limited to the signed-in seller.
        /// </summary>
        protected async override Task<List<Produtos>> GetDataWebService()
        {
            var httpRequestOptions = new HttpRequestOptions
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/CarregarProdutos/JSON/?dtSincroniza=" + Config.LastSyncProduto.ToString("yyyy-MM-ddTHH:mm:ss") + "&iVendedorId=" + AuthService.Usuario.Id
            };

            return await _httpService.Get<List<Produtos>>(httpRequestOptions);
        }

        public async Task<List<int>> ProdutoJaVendidoParaCliente(int idCliente)
        {
            return new List<int>();
        }

        public async Task<List<int>> ProdutoJaVendidoNoMes()
        {
            return new List<int>();
        }

        /// <summary>
        /// Downloads every listed image and saves it as the product id followed by .jpg, so product
        /// 42 becomes 42.jpg. The file is saved even when no local product has that id, and Foto is
        /// set only on products found. A null list throws GetDataException and leaves
        /// LastSyncImgProduto unchanged.
        /// </summary>
        public async Task DownloadImages()
        {
            var req = new HttpRequestOptions()
            {
                Url = Config.WebServiceUrl + "VendasMobile.wso/CarregarImagens/JSON/",
                Timeout = 10
            };

            var list = await _httpService.Get<List<ProdutoImagem>>(req);

            if (list != null)
            {
                foreach (var item in list)
                {
                    var produto = _db.FindById(item.ProdutoId);

                    var arquivo = await FileManagerUtil.DownloadFile(item.Imagem);

                    if (arquivo != null)
                    {
                        var nomeArquivo = item.ProdutoId.ToString() + ".jpg";

                        FileManagerUtil.FileManager.SaveFile(nomeArquivo, arquivo);

                        if (produto != null)
                        {
                            produto.Foto = nomeArquivo;
                            _db.Update(produto);
                        }
                    }
                }

                Config.LastSyncImgProduto = DateTime.Now;
            }
            else
            {
                throw new GetDataException("Não foi possivel obter as imagens do produto");
            }

        }

        public void AtualizarPrecos(Empresa empresa)
        {
        }

        public void Reset()
        {
            _data = null;
        }

        /// <summary>
        /// Keeps only products that have a price for the current company with PrecoVenda above 0.
        /// IncludeAll picks the collection that resolves references. The filtering runs in memory
        /// after FindAll reads every product.
        /// </summary>
        public override Task<List<Produtos>> Get(bool IncludeAll = false)
        {
            var collection = IncludeAll ? _db.IncludeAll() : _db;

            return Task.Run(() =>
            {
                return collection.FindAll().Where(p => p.Precos.Exists(pr => pr.Empresa.Id == AuthService.Empresa.Id && pr.PrecoVenda > 0)).ToList();
            });
        }
    }
}
