/*
 * Keeps a local LiteDB copy of promotions fetched from the web service. It answers which of them
 * apply to the logged-in company, a customer and a payment method.
 */
using LiteDB;
using Newtonsoft.Json.Linq;
using VelmeLia.Core.Endpoints.Interfaces;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services.Interfaces;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public class PromocaoService : ServiceData<Promocao>, IPromocaoService
    {
        ICommunicationServices _communicationServices;

        public PromocaoService(LiteDatabase db, ICommunicationServices communicationServices) : base(db)
        {
            _communicationServices = communicationServices;
        }

        /// <summary>
        /// Resolves to the type name "Promocao".
        /// </summary>
        public string CacheName => nameof(Promocao);

        public async Task CachedData()
        {
            // The collection is dropped before the remote call. If the call throws, the local
            // promotions stay empty until a later refresh succeeds.
            ClearCache();

            var promocaoDTO = await _communicationServices.Build<IPromocaoEndpoint>(Config.WebServiceUrl).Call(a => a.List());

            CreateOrUpdate(promocaoDTO);
        }

        public void ClearCache()
        {
            // A null predicate makes ServiceData drop the whole collection.
            Delete(null);
        }

        public IEnumerable<Promocao> PromocoesAtivas(int idCliente, int idPagamento)
        {
            // A promotion matches when it lists the current company's Id. For both the customer
            // and the payment method, the id passed must be zero or less, the promotion's list
            // empty, or the list must contain it. For example, idCliente 0 ignores customers
            // entirely.
            return List(p => p.Filiais.Contains(AuthService.Empresa.Id)
                && (idCliente <= 0 || p.Clientes.Count == 0 || p.Clientes.Contains(idCliente)) // 0 Busca para todos os Cliente, usado na Dashboard.
                && (idPagamento <= 0 || p.FormasPagamentos.Count == 0 || p.FormasPagamentos.Contains(idPagamento)));
        }
    }
}
