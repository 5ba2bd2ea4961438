/*
 * Branch or company record read from JSON and cached in SQLite, keyed by the branch id. Besides
 * address and contact data, it carries the switches and limits that order screens can consult.
 * These cover showing stock, showing the unit price within a box, maximum discount and surcharge
 * values with separate flags to validate them, blocking additions to an order, offering new
 * customer registration and stock control. Each limit and its flag are independent fields, so a
 * limit value is present whether or not its flag is set.
 */
using Newtonsoft.Json;
using SQLite;

namespace VelmeLia.Database.Models
{
    public class Empresa
    {
        [PrimaryKey]
        [JsonProperty("iFilialID")]
        public int Id { get; set; }

        /// <summary>
        /// The JSON name carries a numeric-style prefix, but the value is held as a string.
        /// </summary>
        [JsonProperty("nNumeroEnd")]
        public string Numero { get; set; }

        [JsonProperty("sFilial")]
        public string Nome { get; set; }

        [JsonProperty("sLogradouro")]
        public string Logradouro { get; set; }

        [JsonProperty("sEndereco")]
        public string Endereco { get; set; }

        [JsonProperty("sBairro")]
        public string Bairro { get; set; }

        [JsonProperty("sTelefone")]
        public string Telefone { get; set; }

        [JsonProperty("sCnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("sIE")]
        public string InscricaoEstadual { get; set; }

        [JsonProperty("sCEP")]
        public string Cep { get; set; }

        [JsonProperty("sEmail")]
        public string Email { get; set; }

        [JsonProperty("bEstoque")]
        public bool ExibeEstoque { get; set; }

        [JsonProperty("bUnitCaixa")]
        public bool ExibePrecoUnidade { get; set; }

        [JsonProperty("nMaxDesc")]
        public double DescontoMaximo { get; set; }

        [JsonProperty("bMaxDesconto")]
        public bool ValidaMaximoDesconto { get; set; }

        [JsonProperty("bBloqProdAdd")]
        public bool BloquearAddPedido { get; set; }

        [JsonProperty("bCliente")]
        public bool ExibeAddNovoCliente { get; set; }

        [JsonProperty("bMaxAcrescimo")]
        public bool ValidaMaximoAcrescimo { get; set; }

        [JsonProperty("nMaxAcresc")]
        public double AcrescimoMaximo { get; set; }

        [JsonProperty("bBaixaEstoque")]
        public bool IsControlaEstoque { get; set; }
    }
}
