/*
 * Keeps salespeople in sync by fetching them from the web service over HTTP, storing them in
 * LiteDB through the base class and recording the sync time in Config. Local reads load each
 * salesperson's routes with their customers, and Get clears the in-memory list after each load so
 * the next call reads the database again.
 */
using LiteDB;
using Polly;
using Polly.Timeout;
using VelmeLia.Core.Models;
using VelmeLia.Core.Models.Databases;
using VelmeLia.Database.Collections;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using HttpRequestOptions = VelmeLia.Core.Models.HttpRequestOptions;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public class VendedoresService : ServiceData<Vendedor>
    {
        /// <summary>
        /// The base UpdateDataLocal sets this after storing the fetched list; without this override
        /// the base getter and setter would throw.
        /// </summary>
        protected override DateTime LastSync { get => Config.LastSyncVendedor; set => Config.LastSyncVendedor = value; }

        public VendedoresService(LiteDatabase db, HttpService httpService) : base(db, httpService)
        {
        }

        /// <summary>
        /// Called by the base UpdateDataLocal; the method path is appended directly to
        /// Config.WebServiceUrl.
        /// </summary>
        protected override async Task<List<Vendedor>> GetDataWebService()
        {
            var options = new HttpRequestOptions()
            {
                Url = $"{Config.WebServiceUrl}VendasMobile.wso/CarregaVendedor/JSON/",
            };

            return await _httpService.Get<List<Vendedor>>(options);
        }

        public bool Save(Vendedor vendedores)
        {
            // Upsert returns true when the salesperson is inserted and false when an existing row
            // is replaced.
            return _db.Upsert(vendedores);
        }

        public bool Delete(Vendedor vendedor)
        {
            // Returns false when no row has this id.
            return _db.Delete(vendedor.Id);
        }

        /// <summary>
        /// The cache is cleared once the load ends, so each call reads the database again and no
        /// salesperson list stays cached between calls.
        /// </summary>
        public override async Task<List<Vendedor>> Get(bool IncludeAll = false)
        {
            var taskReturn = await base.Get(IncludeAll);

            _data = null;
            return taskReturn;
        }

        protected override Task<List<Vendedor>> GetDataLocal(bool isIncludeAll = true)
        {
            // Both branches load routes with their customers, so isIncludeAll makes no difference
            // here.
            return isIncludeAll ?
                Task.Run(() => _db.IncludeAll().Include(v => v.Rotas.Select(r => r.Cliente)).FindAll().ToList()) :
                Task.Run(() => _db.IncludeAll().Include(v => v.Rotas.Select(r => r.Cliente)).FindAll().ToList());
        }
    }
}
