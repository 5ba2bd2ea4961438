/*
 * Copies data from the older SQLite file in the app data directory into the LiteDB database given
 * to the constructor. Cliente rows, together with their ClienteTitulo and VendedoresCliente rows,
 * become Clientes documents. NovoPedido rows, together with their ItemPedido rows, become Pedidos
 * documents. Each part runs only when its source table exists and drops the target collection
 * before inserting. The SQLite connection stays open until Up returns, and Down has nothing to
 * undo.
 */
using LiteDB;
using VelmeLia.Core.Models;
using VelmeLia.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace VelmeLia.Core.Migrations
{
    public class ConvertDbMigration : MigrationBase, IMigrationBaseAsync
    {
        /// <summary>
        /// Target LiteDB database that receives the converted documents.
        /// </summary>
        private LiteDatabase _db;

        public ConvertDbMigration(int version, LiteDatabase db) : base(version)
        {
            _db = db;
        }

        /// <summary>
        /// There is no reverse step, so the returned task is already complete.
        /// </summary>
        public Task Down()
        {
            return Task.CompletedTask;
        }

        /// <summary>
        /// Counts sqlite_master entries of type table with the given name. Zero returns false, one
        /// returns true, and more than one throws.
        /// </summary>
        public static bool TableExists(string tableName, SQLite.SQLiteConnection connection)
        {
            var info = connection.Query(new SQLite.TableMapping(typeof(SqlDbType)), "SELECT * FROM sqlite_master WHERE type = 'table' AND name = ?", tableName);

            if (info.Count == 0)
            {
                return false;
            }
            else if (info.Count == 1)
            {
                return true;
            }
            else
            {
                throw new Exception("More than one table by the name of " + tableName + " exists in the database.");
            }
        }

        /// <summary>
        /// Turns null into string.Empty so that no migrated text field is left null.
        /// </summary>
        private string IsNullReturnEmpty(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : value;
        }

        public async Task Up()
        {
            // Location of the old SQLite database file that the data is read from.
            var databasePath = FileSystem.AppDataDirectory + "/IxtaroDb.db3";
            using var dbSql = new SQLite.SQLiteConnection(databasePath);

            //Migrar Cliente
            if (TableExists("Cliente", dbSql))
            {
                var dbSqlLoadClientes = dbSql.Table<Database.Models.Cliente>().ToList();

                // The Select is lazy, so clients are built, with their per-client title and vendor
                // queries, only when Insert enumerates them. That happens after the drop, while
                // dbSql is still open.
                var clientes = dbSqlLoadClientes.Select(c =>
                {
                    // A missing or non-numeric IdCidade fails TryParse, and the city id becomes 0.
                    _ = int.TryParse(c.IdCidade, out var idCidade);

                    return new Database.Collections.Clientes
                    {
                        Bairro = IsNullReturnEmpty(c.Bairro),
                        Cep = IsNullReturnEmpty(c.Cep),
                        Cidade = new Database.Collections.Cidades
                        {
                            Id = idCidade
                        },
                        Cnpj = IsNullReturnEmpty(c.Cnpj),
                        Comentarios = IsNullReturnEmpty(c.Comentarios),
                        Comprador = IsNullReturnEmpty(c.Comprador),
                        DividaAtual = c.DividaAtual,
                        DividaVencida = c.DividaVencida,
                        Email = IsNullReturnEmpty(c.Email),
                        Endereco = IsNullReturnEmpty(c.Endereco),
                        Fantasia = IsNullReturnEmpty(c.Fantasia),
                        Id = c.Id,
                        IsClienteNovo = c.IsClienteNovo,
                        Inscricao = IsNullReturnEmpty(c.Inscricao),
                        Nome = IsNullReturnEmpty(c.Nome),
                        NomeCidade = IsNullReturnEmpty(c.NomeCidade),
                        Numero = IsNullReturnEmpty(c.Numero),
                        Tabela = IsNullReturnEmpty(c.Tabela),
                        Telefone = IsNullReturnEmpty(c.Telefone),
                        Tipo = IsNullReturnEmpty(c.Tipo),
                        Titulos = dbSql.Table<Database.Models.ClienteTitulo>().Where(ct => ct.IdCliente == c.Id)?.ToList().Select(t =>
                        {
                            return new Database.Collections.Titulos
                            {
                                DataEmissao = t.DataEmissao,
                                DataVencimento = t.DataVencimento,
                                Titulo = IsNullReturnEmpty(t.Titulo),
                                Valor = t.Valor
                            };
                        })?.ToList(),
                        Vendedores = dbSql.Table<Database.Models.VendedoresCliente>().Where(vc => vc.IdCliente == c.Id)?.ToList()?.Select(v =>
                        {
                            return new Database.Collections.Vendedores
                            {
                                Id = v.Id
                            };
                        })?.ToList()
                    };
                });

                // Dropping first makes the migrated clients replace any existing Clientes
                // documents instead of being added to them.
                if (_db.CollectionExists("Clientes")) _db.DropCollection("Clientes");

                _db.GetCollection<Database.Collections.Clientes>().Insert(clientes);
            }

            //Migrar NovoPedido e ItemPedido
            if (TableExists("NovoPedido", dbSql))
            {
                var dbSqlLoadPedidos = dbSql.Table<Database.Models.NovoPedido>().ToList();
                var newPedidosList = new List<Database.Collections.Pedidos>();

                foreach (var item in dbSqlLoadPedidos)
                {
                    // This query is deferred and runs once per order, when the item Select below
                    // calls ToList.
                    var dbSqlLoadItens = dbSql.Table<Database.Models.ItemPedido>().Where(i => i.IdPedido == item.Id);

                    var newPedido = new Database.Collections.Pedidos
                    {
                        Id = item.Id,
                        DataEntrega = item.DataEntrega,
                        DataLancamento = item.DataLancamento,
                        IsSync = item.IsSync,
                        Observacao = item.Observacao,
                        PedidoAtualizado = item.PedidoAtualizado
                    };

                    // These nested objects are written to right after construction, so a new
                    // Pedidos must already hold non-null Cliente, FormaPagamento, Vendedor and
                    // Empresa.
                    newPedido.Cliente.Id = item.IdCliente;
                    newPedido.FormaPagamento.Id = item.IdFormaPagamento;
                    newPedido.Vendedor.Id = item.IdVendedor;
                    newPedido.Empresa.Id = item.EmpresaId;
                    newPedido.Itens = dbSqlLoadItens.Select(i =>
                    {
                        // The percentage wins whenever it is non-zero. For example, PercDesconto
                        // 10 with ValorDesconto 5 gives Desconto 10 as Porcentagem, while
                        // PercDesconto 0 with ValorDesconto 5 gives 5 as Valor. The old ValorTotal
                        // becomes ValorLiquido, and ValorTotal is recomputed, so a unit price of
                        // 2.5 times a quantity of 4 gives 10.
                        return new Database.Collections.Itens
                        {
                            Id = i.Id,
                            Acrescimo = i.PercAcrescimo != 0 ? i.PercAcrescimo : i.ValorAcrescimo,
                            TipoAcrescimo = (i.PercAcrescimo != 0 ? Database.Collections.TipoValor.Porcentagem : Database.Collections.TipoValor.Valor),
                            Desconto = i.PercDesconto != 0 ? i.PercDesconto : i.ValorDesconto,
                            TipoDesconto = (i.PercDesconto != 0 ? Database.Collections.TipoValor.Porcentagem : Database.Collections.TipoValor.Valor),
                            ValorLiquido = i.ValorTotal,
                            OrdemItem = i.OrdemItem,
                            Quantidade = i.Quantidade,
                            ValorOriginal = i.ValorOriginal,
                            ValorTotal = (i.ValorUnitario * i.Quantidade),
                            ValorUnitario = i.ValorUnitario,
                            Produto = new Database.Collections.Produtos
                            {
                                Id = i.IdProduto
                            }
                        };
                    }).ToList();

                    // This sits inside the loop, so when NovoPedido has no rows it never runs and
                    // any existing Pedidos collection is kept.
                    if (_db.CollectionExists("Pedidos")) _db.DropCollection("Pedidos");

                    newPedidosList.Add(newPedido);
                }

                // All converted orders are inserted in one call after the loop.
                _db.GetCollection<Database.Collections.Pedidos>().Insert(newPedidosList);
            }
        }
    }
}
