/*
 * Refit client for the clientes web service. List sends a sync date as a query string, Get asks by
 * id but returns a list, and Create posts a ClienteRequest and gets back DadosNovos.
 */
using Refit;
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace VelmeLia.Core.Endpoints.Interfaces
{
    public interface IClienteEndpoint
    {
        [Get("/clientes.wso/List/JSON?dtDataSincronizacao={dataSync}")]
        Task<IEnumerable<Clientes>> List(string dataSync);

        [Get("/clientes.wso/Get/JSON/{id}")]
        Task<IEnumerable<Clientes>> Get(int id);

        [Post("/clientes.wso/New/JSON/")]
        Task<IEnumerable<DadosNovos>> Create([Body] ClienteRequest tNovoCliente);
    }
}
