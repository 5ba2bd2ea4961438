/*
 * Client record filled from JSON and stored in LiteDB. Its city is held as a Cidades object, and
 * the iCidade key goes straight into that object's Id. Titulos and Vendedores are embedded lists
 * from the payload. Several properties are JsonIgnore: UltimaVenda, the coordinates and
 * IsClienteNovo. These are kept locally but are never exchanged as JSON.
 */
using System;
using System.Collections.Generic;
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Clientes
    {
        /// <summary>
        /// Cidade must exist before IdCidade is touched. Deserializing iCidade calls the IdCidade
        /// setter, and the constructor ensures that setter finds an object.
        /// </summary>
        public Clientes()
        {
            Cidade = new Cidades();
            Titulos = new List<Titulos>();
            Vendedores = new List<Vendedores>();
            Tabela = "";
        }

        [JsonProperty(PropertyName = "iCliente")]
        public int Id { get; set; }

        [JsonProperty(PropertyName = "sCliente")]
        public string Nome { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "iCondicao")]
        public int IdCondicao { get; set; }

        [JsonProperty(PropertyName = "iVendedor")]
        public int IdVendedor { get; set; }

        [JsonProperty(PropertyName = "sTipo")]
        public string Tipo { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "iCidade")]
        public int IdCidade
        {
            // Forwards to Cidade.Id, so reading or writing this after Cidade is set to null throws
            // NullReferenceException.
            get => Cidade.Id;
            set => Cidade.Id = value;
        }

        [JsonProperty(PropertyName = "sCnpj")]
        public string Cnpj { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sEndereco")]
        public string Endereco { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sBairro")]
        public string Bairro { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sCep")]
        public string Cep { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sInscricao")]
        public string Inscricao { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sTelefone")]
        public string Telefone { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sTabela")]
        public string Tabela { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sFantasia")]
        public string Fantasia { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sNumero")]
        public string Numero { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sNomeCidade")]
        public string NomeCidade { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "nDividaAtual")]
        public double DividaAtual { get; set; }

        [JsonProperty(PropertyName = "nDividaVencida")]
        public double DividaVencida { get; set; }

        [JsonProperty(PropertyName = "sEmail")]
        public string Email { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "sComprador")]
        public string Comprador { get; set; } = string.Empty;

        [JsonIgnore]
        public bool IsClienteNovo { get; set; }

        [JsonProperty(PropertyName = "bAtivo")]
        public bool IsAtivo { get; set; }

        [JsonProperty(PropertyName = "sComentarios")]
        public string Comentarios { get; set; } = string.Empty;

        /// <summary>
        /// LiteDB saves only a reference into the Cidades collection here. Fields other than Id
        /// come back only when the query includes this reference.
        /// </summary>
        [JsonIgnore, BsonRef("Cidades")]
        public Cidades Cidade { get; set; }

        /// <summary>
        /// Stored by LiteDB, since only JsonIgnore is applied, but never sent or read as JSON. The
        /// same holds for Longitude.
        /// </summary>
        [JsonIgnore]
        public string Latitude { get; set; } = string.Empty;

        /// <summary>
        /// Embedded in the client document, because there is no BsonRef. The constructor starts it
        /// empty, so a payload without vtTitulos still gives a usable list.
        /// </summary>
        [JsonProperty(PropertyName = "vtTitulos")]
        public List<Titulos> Titulos { get; set; }

        [JsonIgnore]
        public string Longitude { get; set; } = string.Empty;

        [JsonProperty(PropertyName = "vtVendedor")]
        public List<Vendedores> Vendedores { get; set; }

        /// <summary>
        /// Mapped from the bNegativado key. When the payload omits it, the value stays false.
        /// </summary>
        [JsonProperty(PropertyName = "bNegativado")]
        public bool IsNegative { get; set; }

        [JsonProperty(PropertyName = "sLogradouro")]
        public string Logradouro { get; set; } = "";

        [JsonIgnore]
        public DateTime UltimaVenda { get; set; }

        /// <summary>
        /// True only when both month and year equal today's. For example, an UltimaVenda in the
        /// current month of last year gives false. A never-set UltimaVenda is DateTime.MinValue,
        /// year 1, so it also gives false.
        /// </summary>
        [JsonIgnore]
        public bool IsOrderInMonth => UltimaVenda.Month == DateTime.Now.Month && UltimaVenda.Year == DateTime.Now.Year;

        /// <summary>
        /// Position given by the customer picker when it reorders its list; neither sent nor
        /// stored.
        /// </summary>
        [JsonIgnore, BsonIgnore]
        public int Index { get; set; }
    }
}
