/*
 * Combines Promocao CRUD, local refresh and caching, adding PromocoesAtivas filtered by idCliente
 * and idPagamento.
 */
using VelmeLia.Core.Interfaces;
using VelmeLia.Core.Models;
using System.Collections.Generic;

namespace VelmeLia.Core.Services.Interfaces
{
    public interface IPromocaoService : IServiceData<Promocao>, ICacheable
    {
        IEnumerable<Promocao> PromocoesAtivas(int idCliente, int idPagamento);
    }
}
