/*
 * Flattens Clientes records into JSON request objects for sending new customers. ClienteRequest
 * wraps a sequence of ClienteBody. Each ClienteBody copies one customer's scalar fields and turns
 * its titles and sellers into ClienteTitulosRequest and ClienteVendedoresRequest rows stamped with
 * the customer's Id. Wire names come from the JsonProperty attributes, not the C# names, so
 * renaming a property leaves the JSON unchanged.
 */
using Newtonsoft.Json;
using VelmeLia.Database.Collections;
using System;
using System.Collections.Generic;
using System.Linq;

namespace VelmeLia.Core.Models
{
    public class ClienteRequest
    {
        /// <summary>
        /// Select is deferred, so each ClienteBody is built only when NovoCliente is enumerated,
        /// for example by the serializer, and is built again on every enumeration; the source
        /// sequence must stay enumerable until then.
        /// </summary>
        public ClienteRequest(IEnumerable<Clientes> novosClientes)
        {
            NovoCliente = novosClientes.Select(c => new ClienteBody(c));
        }

        /// <summary>
        /// Serialized as the array tNovoCliente, with one element per input customer.
        /// </summary>
        [JsonProperty("tNovoCliente")]
        public IEnumerable<ClienteBody> NovoCliente { get; set; }
    }

    public class ClienteBody
    {
        /// <summary>
        /// Copies the customer field by field; a Clientes whose Titulos or Vendedores is null makes
        /// this throw, since Enumerable.Select rejects a null source.
        /// </summary>
        public ClienteBody(Clientes cliente)
        {
            Id = cliente.Id;
            IdCondicao = cliente.IdCondicao;
            IdVendedor = cliente.IdVendedor;
            IdCidade = cliente.IdCidade;
            Nome = cliente.Nome;
            Tipo = cliente.Tipo;
            Cnpj = cliente.Cnpj;
            Endereco = cliente.Endereco;
            Bairro = cliente.Bairro;
            Cep = cliente.Cep;
            Inscricao = cliente.Inscricao;
            Telefone = cliente.Telefone;
            Tabela = cliente.Tabela;
            Fantasia = cliente.Fantasia;
            Numero = cliente.Numero;
            DividaAtual = cliente.DividaAtual;
            DividaVencida = cliente.DividaVencida;
            NomeCidade = cliente.NomeCidade;
            Email = cliente.Email;
            Comprador = cliente.Comprador;
            Comentarios = cliente.Comentarios;
            IsAtivo = cliente.IsAtivo;

            // ToList runs the mapping now, so titles are taken as they are at construction; each
            // row carries cliente.Id as its own iCliente.
            Titulos = cliente.Titulos.Select(c => new ClienteTitulosRequest(cliente.Id, c)).ToList();

            IsNegative = cliente.IsNegative;

            // Only each seller's Id is kept; the pair of customer Id and seller Id becomes one
            // vtVendedor entry.
            Vendedores = cliente.Vendedores.Select(v => new ClienteVendedoresRequest(cliente.Id, v.Id)).ToList();
        }

        [JsonProperty("iCliente")]
        public int Id { get; set; }
        [JsonProperty("iCondicao")]
        public int IdCondicao { get; set; }
        [JsonProperty("iVendedor")]
        public int IdVendedor { get; set; }
        [JsonProperty("iCidade")]
        public int IdCidade { get; set; }
        [JsonProperty("sCliente")]
        public string Nome { get; set; }
        [JsonProperty("sTipo")]
        public string Tipo { get; set; }
        [JsonProperty("sCnpj")]
        public string Cnpj { get; set; }
        [JsonProperty("sEndereco")]
        public string Endereco { get; set; }
        [JsonProperty("sBairro")]
        public string Bairro { get; set; }
        [JsonProperty("sCep")]
        public string Cep { get; set; }
        [JsonProperty("sInscricao")]
        public string Inscricao { get; set; }
        [JsonProperty("sTelefone")]
        public string Telefone { get; set; }
        [JsonProperty("sTabela")]
        public string Tabela { get; set; }
        [JsonProperty("sFantasia")]
        public string Fantasia { get; set; }
        [JsonProperty("sNumero")]
        public string Numero { get; set; }
        [JsonProperty("nDividaAtual")]
        public double DividaAtual { get; set; }
        [JsonProperty("nDividaVencida")]
        public double DividaVencida { get; set; }
        [JsonProperty("sNomeCidade")]
        public string NomeCidade { get; set; }
        [JsonProperty("sEmail")]
        public string Email { get; set; }
        [JsonProperty("sComprador")]
        public string Comprador { get; set; }
        [JsonProperty("sComentarios")]
        public string Comentarios { get; set; }
        [JsonProperty("bAtivo")]
        public bool IsAtivo { get; set; }
        [JsonProperty("vtTitulos")]
        public List<ClienteTitulosRequest> Titulos { get; set; }
        [JsonProperty("bNegativado")]
        public bool IsNegative { get; set; }
        [JsonProperty("vtVendedor")]
        public List<ClienteVendedoresRequest> Vendedores { get; set; }


    }

    /// <summary>
    /// One receivable title of a customer with the owning customer's id added; dates, value and
    /// title text are copied as they are.
    /// </summary>
    public class ClienteTitulosRequest
    {
        public ClienteTitulosRequest(int idCliente, Titulos titulo)
        {
            IdCliente = idCliente;
            DataEmissao = titulo.DataEmissao;
            DataVencimento = titulo.DataVencimento;
            Valor = titulo.Valor;
            Titulo = titulo.Titulo;
        }

        [JsonProperty("iCliente")]
        public int IdCliente { get; set; }
        [JsonProperty("dEmissao")]
        public DateTime DataEmissao { get; set; }
        [JsonProperty("dVencimento")]
        public DateTime DataVencimento { get; set; }
        [JsonProperty("nValor")]
        public float Valor { get; set; }
        [JsonProperty("sTitulo")]
        public string Titulo { get; set; }
    }

    /// <summary>
    /// Link row between a customer and one seller: Id holds the seller's id and goes out as
    /// iCodigo, while the customer id goes out as iClienteId.
    /// </summary>
    public class ClienteVendedoresRequest
    {
        public ClienteVendedoresRequest(int idCliente, int idVendedor)
        {
            IdCliente = idCliente;
            Id = idVendedor;
        }

        [JsonProperty("iClienteId")]
        public int IdCliente { get; set; }
        [JsonProperty("iCodigo")]
        public int Id { get; set; }
    }
}
