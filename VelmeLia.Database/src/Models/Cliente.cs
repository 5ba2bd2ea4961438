/*
 * Customer record that is cached in SQLite and exchanged as JSON. The related city and the lists
 * of titles and sellers are marked Ignore, so SQLite skips them. The titles and seller lists
 * travel only through JSON. The city is never serialized and is filled only by LoadCidade from the
 * local database.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class Cliente
    {
        [PrimaryKey]
        [JsonProperty("iCliente")]
        public int Id { get; set; }

        [JsonProperty("iCondicao")]
        public int IdCondicao { get; set; }

        [JsonProperty("iVendedor")]
        public int IdVendedor { get; set; }

        /// <summary>
        /// Kept as a string even though the Cidade key Codigo is an int, and LoadCidade passes this
        /// string as the primary-key value to look up.
        /// </summary>
        [JsonProperty("iCidade")]
        public string IdCidade { get; set; }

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

        [JsonProperty("bNegativado")]
        public bool IsNegative { get; set; }

        /// <summary>
        /// Stored as a local SQLite column but left out of JSON in both directions.
        /// </summary>
        [JsonIgnore]
        public bool IsClienteNovo { get; set; }

        /// <summary>
        /// Neither a column nor a JSON field, so it stays null until LoadCidade runs.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public Cidade Cidade { get; set; }

        /// <summary>
        /// Read from and written to JSON as nested arrays, but not persisted as a column of this
        /// table.
        /// </summary>
        [Ignore]
        [JsonProperty("vtTitulos")]
        public List<ClienteTitulo> Titulos { get; set; }

        [Ignore]
        [JsonProperty("vtVendedor")]
        public List<VendedoresCliente> VendedoresClientes { get; set; }

        /// <summary>
        /// FindAsync returns null when no city row has this key, so Cidade can still be null after
        /// the await completes.
        /// </summary>
        public async Task LoadCidade(SQLiteAsyncConnection db)
        {
            Cidade = await db.FindAsync<Cidade>(IdCidade);
        }
    }
}
