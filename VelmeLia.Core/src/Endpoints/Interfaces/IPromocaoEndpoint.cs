using Refit;
using VelmeLia.Core.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Core.Endpoints.Interfaces
{
    /// <summary>
    /// Interface de comunicação da API de promoções
    /// </summary>
    public interface IPromocaoEndpoint
    {
       /// <summary>
       /// Retorna as promoções
       /// </summary>
       /// <returns>Retorna todas as promoções que não expiraram</returns>
       [Get("/VendasMobile.wso/EnviaPromocoes/JSON")]
       Task<IEnumerable<Promocao>> List();
    }
}
