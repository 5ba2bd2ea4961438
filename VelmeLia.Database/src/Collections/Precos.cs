/*
 * Price and stock of one product at one branch, found in Produtos.Precos and matched by
 * Empresa.Id. The JSON key iFilialId sets that id through a write-only property, and LiteDB stores
 * the branch as a reference instead.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Precos
    {
        /// <summary>
        /// Empresa must exist before deserialization calls the EmpresaId setter, which writes into
        /// it.
        /// </summary>
        public Precos()
        {
            Empresa = new Empresas();
        }

        [JsonProperty(PropertyName = "nPrecoVenda")]
        public double PrecoVenda { get; set; }
        [JsonProperty(PropertyName = "nTabA")]
        public double TabelaA { get; set; }
        [JsonProperty(PropertyName = "nTabB")]
        public double TabelaB { get; set; }
        [JsonProperty(PropertyName = "nTabC")]
        public double TabelaC { get; set; }
        [JsonProperty(PropertyName = "nSaldo")]
        public double Saldo { get; set; }

        /// <summary>
        /// Write-only property that puts iFilialId into Empresa.Id. BsonIgnore keeps it out of the
        /// stored document, where the branch lives in the Empresa reference.
        /// </summary>
        [BsonIgnore, JsonProperty(PropertyName = "iFilialId")]
        public int EmpresaId
        {
            set => Empresa.Id =value;
        }

        [BsonRef("Empresas")]
        public Empresas Empresa { get; set; }
    }
}
