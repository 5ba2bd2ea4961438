/*
 * Branch company record with address data and the settings that govern ordering, read from JSON
 * keyed by prefixed names. Pedidos.Empresa and Precos.Empresa point to it through
 * BsonRef("Empresas"). Precos.Empresa.Id is the branch id that Produtos matches against filialId
 * when looking up per-branch stock. Only IsUseHeaderOnThermalPrinter has a non-default initial
 * value.
 */
using LiteDB;
using Newtonsoft.Json;

namespace VelmeLia.Database.Collections
{
    public class Empresas
    {
        [JsonProperty(PropertyName = "iFilialID")]
        public int Id { get; set; }
        /// <summary>
        /// Typed as string even though its key has the n prefix that numeric keys use elsewhere.
        /// </summary>
        [JsonProperty(PropertyName = "nNumeroEnd")]
        public string Numero { get; set; }
        [JsonProperty(PropertyName = "sFilial")]
        public string Nome { get; set; }
        [JsonProperty(PropertyName = "sLogradouro")]
        public string Logradouro { get; set; }
        [JsonProperty(PropertyName = "sEndereco")]
        public string Endereco { get; set; }
        [JsonProperty(PropertyName = "sBairro")]
        public string Bairro { get; set; }
        [JsonProperty(PropertyName = "sTelefone")]
        public string Telefone { get; set; }
        [JsonProperty(PropertyName = "sCnpj")]
        public string Cnpj { get; set; }
        [JsonProperty(PropertyName = "sIE")]
        public string InscricaoEstadual { get; set; }
        [JsonProperty(PropertyName = "sCEP")]
        public string Cep { get; set; }
        [JsonProperty(PropertyName = "sEmail")]
        public string Email { get; set; }
        [JsonProperty(PropertyName = "bEstoque")]
        public bool ExibeEstoque { get; set; }
        [JsonProperty(PropertyName = "bUnitCaixa")]
        public bool ExibePrecoUnidade { get; set; }
        /// <summary>
        /// Only the limit value is stored here. Whether it applies is carried separately by
        /// ValidaMaximoDesconto, and this class enforces neither.
        /// </summary>
        [JsonProperty(PropertyName = "nMaxDesc")]
        public double DescontoMaximo { get; set; }
        [JsonProperty(PropertyName = "bMaxDesconto")]
        public bool ValidaMaximoDesconto { get; set; }
        [JsonProperty(PropertyName = "bBloqProdAdd")]
        public bool BloquearAddPedido { get; set; }
        [JsonProperty(PropertyName = "bCliente")]
        public bool ExibeAddNovoCliente { get; set; }
        [JsonProperty(PropertyName = "bMaxAcrescimo")]
        public bool ValidaMaximoAcrescimo { get; set; }
        /// <summary>
        /// Paired with ValidaMaximoAcrescimo in the same way as DescontoMaximo is paired with
        /// ValidaMaximoDesconto. Nothing here checks an order against the limit.
        /// </summary>
        [JsonProperty(PropertyName = "nMaxAcresc")]
        public double AcrescimoMaximo { get; set; }
        [JsonProperty(PropertyName = "bPermiteGerarNfe")]
        public bool PermiteGerarNfe { get; set; }
        [JsonProperty(PropertyName = "sPathMobile")]
        public string Logotipo { get; set; }
        [JsonProperty(PropertyName = "bBaixaEstoque")]
        public bool IsControlaEstoque { get; set; }
        [JsonProperty(PropertyName = "bAcresDescTotal")]
        public bool IsAcreDescGeral { get; set; }
        /// <summary>
        /// Mapped from bSaldoGeral. Like every other bool here except IsUseHeaderOnThermalPrinter,
        /// it stays false when the key is missing.
        /// </summary>
        [JsonProperty(PropertyName = "bSaldoGeralProduto")]
        public bool IsSaldoGeral { get; set; }
        [JsonProperty(PropertyName = "bMindy")]
        public bool isMindy { get; set; }
        [JsonProperty(PropertyName = "sCidade")]
        public string Cidade { get; set; }
        /// <summary>
        /// Starts as true, so a payload without bCabecalho leaves it on, while every other missing
        /// flag here ends up false.
        /// </summary>
        [JsonProperty(PropertyName = "bCabecalho")]
        public bool IsUseHeaderOnThermalPrinter { get; set; } = true;
    }
}
