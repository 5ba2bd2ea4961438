using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using LiteDB;
using Microsoft.AspNetCore.Builder;
using VelmeLia.Core.Models;
using VelmeLia.Server;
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

        /// <summary>
        /// Starts the back-office stand-in on a free loopback port and points the app's settings
        /// (back office, CNPJ and CEP lookups) at it.
        /// </summary>
        public static async Task<WebApplication> StartBackOffice()
        {
            var app = BackOffice.Create("--urls", "http://127.0.0.1:0");
            await app.StartAsync();
            var url = app.Urls.First() + "/";
            Config.WebServiceUrl = url;
            Config.CnpjServiceUrl = url + "v1/cnpj/";
            Config.CepServiceUrl = url + "api/1/cep";
            return app;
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
