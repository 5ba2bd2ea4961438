/*
 * Chooses, from the collection's element type, the Include paths a query on it needs, so that
 * referenced documents come back filled in rather than as bare references. Each case casts back to
 * ILiteCollection<T>, and that cast holds because the pattern matches only when T is that stored
 * type.
 */
using System.Linq;
using LiteDB;
using VelmeLia.Core.Models.Databases;
using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Services
{
    public static class LiteCollectionExtensions
    {
        /// <summary>
        /// Loads every reference of the stored documents, and the references those hold, as
        /// LiteDB 4's IncludeAll did; types without references are returned as they are.
        /// </summary>
        public static ILiteCollection<T> IncludeAll<T>(this ILiteCollection<T> collection)
        {
            switch (collection)
            {
                case ILiteCollection<Pedidos> pedidos:
                    // Each deeper path comes after the path that loads its parent: Cliente before
                    // Cliente.Cidade, and the item's product before the companies of that
                    // product's prices.
                    return (ILiteCollection<T>)pedidos
                        .Include(p => p.Cliente)
                        .Include(p => p.Cliente.Cidade)
                        .Include(p => p.FormaPagamento)
                        .Include(p => p.Vendedor)
                        .Include(p => p.Empresa)
                        .Include(p => p.Itens.Select(i => i.Produto))
                        .Include(p => p.Itens.Select(i => i.Produto.Precos.Select(pr => pr.Empresa)));
                case ILiteCollection<Produtos> produtos:
                    return (ILiteCollection<T>)produtos.Include(p => p.Precos.Select(pr => pr.Empresa));
                case ILiteCollection<Clientes> clientes:
                    return (ILiteCollection<T>)clientes.Include(c => c.Cidade);
                case ILiteCollection<Vendedor> vendedores:
                    // Route clients load before their cities, in the same order as the order's
                    // client above.
                    return (ILiteCollection<T>)vendedores
                        .Include(v => v.Rotas.Select(r => r.Cliente))
                        .Include(v => v.Rotas.Select(r => r.Cliente.Cidade));
                default:
                    return collection;
            }
        }
    }
}
