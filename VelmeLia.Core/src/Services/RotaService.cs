/*
 * Refreshes one seller's routes from the data service, stores them on that seller's record, and
 * then reloads the sellers list.
 */
using VelmeLia.Core.Models.Databases;
using VelmeLia.Core.Services.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public class RotaService : IRotaService
    {
        private VendedoresService _vendedoresService;
        private IDataService _dataService;

        public RotaService(VendedoresService vendedoresService, IDataService dataService)
        {
            _vendedoresService = vendedoresService;
            _dataService = dataService;
        }

        /// <summary>
        /// Routes are fetched first and the seller is looked up afterwards. If the seller is not
        /// found or the routes come back null, nothing is saved.
        /// </summary>
        public async Task UpdateFromWeb(int idVendedor)
        {
            List<Rota> listagemRota = await _dataService.GetRotaAsync(idVendedor);

            var vendedor = (await _vendedoresService.Get(IncludeAll: true)).Where(v => v.Id == idVendedor).FirstOrDefault();

            if (vendedor != null && listagemRota != null)
            {
                vendedor.Rotas = listagemRota;
                // Save runs before RefreshList so the reloaded list already contains the new
                // routes.
                _vendedoresService.Save(vendedor);
                await _vendedoresService.RefreshList();
            }
        }
    }
}
