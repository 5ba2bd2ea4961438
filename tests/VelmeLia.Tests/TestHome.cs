using System;
using System.Collections.Generic;
using System.IO;
using LiteDB;
using VelmeLia.Database.Collections;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace VelmeLia.Tests
{
    /// <summary>
    /// Points VELMELIA_HOME at a fresh folder, as the guide asks of every test and run.
    /// </summary>
    public static class TestHome
    {
        public static string NewHome()
        {
            var dir = Path.Combine(Path.GetTempPath(), "velmelia-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            Environment.SetEnvironmentVariable("VELMELIA_HOME", dir);
            return dir;
        }

        public static LiteDatabase NewDatabase() => new LiteDatabase(Path.Combine(NewHome(), "IxtaroDb.db"));

        public static Produtos Produto(int id, int filial, double preco, double saldo) => new Produtos
        {
            Id = id,
            Descricao = $"Produto {id}",
            IsAtivo = true,
            Saldo = saldo,
            Precos = new List<Precos>
            {
                new Precos { EmpresaId = filial, PrecoVenda = preco, TabelaA = preco + 2, TabelaB = preco + 4, TabelaC = preco + 6, Saldo = saldo }
            }
        };
    }
}
