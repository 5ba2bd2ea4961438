/*
 * Stores products in LiteDB through ServiceData. It keeps each product's stored photo when a fresh
 * list is cached, and its full reads also bring in the company of each price.
 */
using LiteDB;
using VelmeLia.Database;
using VelmeLia.Database.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public class ProdutoService : ServiceData<Produtos>
    {
        public ProdutoService(LiteDatabase db, HttpService httpService) : base(db, httpService)
        {
        }

        protected override Task CachedData(List<Produtos> data, bool isLongList = false)
        {
            // Each incoming product's Foto is replaced with the one already stored under the same
            // Id, or null when no product with that Id is stored yet.
            data.ForEach(i => i.Foto = _db.FindById(i.Id)?.Foto);

            return base.CachedData(data, isLongList);
        }

        protected override Task<List<Produtos>> GetDataLocal(bool isIncludeAll = true)
        {
            return Task.Run(() =>
            {
                // Adds each price's Empresa to the references included on a full read.
                return isIncludeAll ? _db.IncludeAll().Include(p => p.Precos.Select(pr => pr.Empresa)).FindAll().ToList()
                                    : _db.FindAll().ToList();
            });
        }

    }
}
