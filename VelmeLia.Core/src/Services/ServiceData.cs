/*
 * Generic base for services that keep one LiteDB collection for type T alongside an in-memory list
 * of its items. Reads by id or predicate go straight to the collection with references included.
 * Get() and RefreshList() fill the in-memory list instead, which hands out clones on every read.
 * UpdateDataLocal chains a web fetch, an upsert through CachedData and a full reload, and needs
 * subclasses to override GetDataWebService and LastSync, since both throw NotSupportedException by
 * default. Delete with a null predicate drops the whole collection.
 */
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Helpers;
using VelmeLia.Core.Interfaces;
using VelmeLia.Core.Services.Interfaces;
using LiteDB;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace VelmeLia.Core.Services
{
    public abstract class ServiceData<T> : IServiceData<T>, ICrudData<T> where T : new()
    {
        protected HttpService _httpService;
        /// <summary>
        /// Backing list for _data; the setter stores the given list as is, and reads only ever see
        /// clones of it.
        /// </summary>
        private List<T> _dataInternal;

        protected LiteDatabase DatabaseService { get; private set; }
        /// <summary>
        /// Resolved again on each access; Delete(null) drops the same collection by typeof(T).Name.
        /// </summary>
        protected ILiteCollection<T> _db => DatabaseService.GetCollection<T>();
        /// <summary>
        /// Every read hands out shallow clones, so callers can edit the returned items without
        /// touching the cached list; reading it is null until something is loaded.
        /// </summary>
        protected List<T> _data { get => NewData(); set => _dataInternal = value; }

        private List<T> NewData()
            => _dataInternal?.ConvertAll(x => (T)ObjectHelper.Clone(x));

        /// <summary>
        /// Throws unless overridden, so UpdateDataLocal fails at its last step in subclasses that
        /// do not override it.
        /// </summary>
        protected virtual DateTime LastSync { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }


        public ServiceData(LiteDatabase db)
        {
            DatabaseService = db;
        }

        public ServiceData(LiteDatabase db, HttpService httpService = null)
        {
            DatabaseService = db;
            _httpService = httpService;
        }

        protected virtual Task<List<T>> GetDataWebService()
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Upserts the whole list in one call on a worker thread. Subclasses can adjust the items
        /// before calling this, as ProdutoService does with photos.
        /// </summary>
        protected virtual async Task CachedData(List<T> data, bool isLongList = false)
        {
            await Task.Run(() => _db.Upsert(data));
        }

        protected virtual async Task<List<T>> GetDataLocal(bool isIncludeAll = true)
        {
            return await Task.Run(() => isIncludeAll ? _db.IncludeAll().FindAll().ToList() : _db.FindAll().ToList());
        }

        public virtual void UpdateListData(List<T> listData)
        {
            _data = listData;
        }

        /// <summary>
        /// The fetched list is upserted, and then _data is reloaded from the database with
        /// references, so the cache holds the stored items. The method returns the raw fetched list
        /// rather than the reloaded one. LastSync is set only after all three steps succeed.
        /// </summary>
        public virtual async Task<List<T>> UpdateDataLocal()
        {
            var data = await GetDataWebService();
            await CachedData(data);
            _data = await GetDataLocal(true);
            LastSync = DateTime.Now;
            return data;
        }

        /// <summary>
        /// Only the first call hits the database; later calls reuse the cached list whatever
        /// IncludeAll is passed. Each call returns clones, never the cached list itself.
        /// </summary>
        public virtual async Task<List<T>> Get(bool IncludeAll = false)
        {
            var data = _data;
            if (data is null)
            {
                data = await GetDataLocal(IncludeAll);
            }

            // A null from GetDataLocal raises GetDataException with a message about products,
            // whatever T is.
            _data = data ?? throw new GetDataException("Não foi possível carregar os produtos.");

            return _data;
        }

        /// <summary>
        /// Always rereads with references, unlike Get, which reuses the cached list.
        /// </summary>
        public async Task RefreshList()
        {
            _data = await GetDataLocal(true);
        }

        public virtual IEnumerable<T> List()
        {
            return _db.IncludeAll().FindAll();
        }

        public virtual IEnumerable<T> List(Expression<Func<T, bool>> predicate)
        {
            return _db.IncludeAll().Find(predicate, 0);
        }

        public virtual T Get(int id)
        {
            return _db.IncludeAll().FindById(id);
        }

        public virtual T Get(Expression<Func<T, bool>> predicate)
        {
            return _db.IncludeAll().FindOne(predicate);
        }

        public virtual T Update(T item)
        {

            // Update returns false when no document has the item's id, and that case becomes a
            // DataException.
            if (!_db.Update(item))
            {
                throw new DataException("Esse registro não foi encontrado para ser atualizado.");
            }

            return item;
        }

        public virtual IEnumerable<T> Update(IEnumerable<T> itens)
        {
            // The count of updated documents is ignored, so items with no matching document pass
            // without error.
            _db.Update(itens);
            return itens;
        }

        public virtual T Create(T item)
        {
            _db.Insert(item);
            return item;
        }

        public virtual IEnumerable<T> Create(IEnumerable<T> itens)
        {
            _db.Insert(itens);
            return itens;
        }

        public virtual T CreateOrUpdate(T item)
        {
            // Upsert answers true for an insert and false for an update; both store the item.
            _db.Upsert(item);

            return item;
        }

        public virtual IEnumerable<T> CreateOrUpdate(IEnumerable<T> itens)
        {
            _db.Upsert(itens);
            return itens;
        }

        /// <summary>
        /// A null predicate drops the collection instead of deleting documents;
        /// PromocaoService.ClearCache relies on this.
        /// </summary>
        public virtual void Delete(Expression<Func<T, bool>> predicate)
        {
            if (predicate is null)
            {
                DatabaseService.DropCollection(typeof(T).Name);
            }
            else _db.DeleteMany(predicate);
        }

        public virtual void Delete(int id)
        {
            _db.Delete(id);
        }
    }
}
