/*
 * JSON models for an issuance result: EmissaoNfeReturn holds the header fields, totals and taxes,
 * nests two EmissaoClienteNfeReturn parties under "stEmitente" and "stRemetente", and keeps
 * EmissaoItemNfeReturn lines under "stProdutos". Json.NET matches fields by the JsonProperty keys,
 * so C# property names can change freely but the key strings must match the payload. Any key
 * absent from the payload leaves its property at the default: null for strings and objects, 0 for
 * numbers.
 */
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class EmissaoClienteNfeReturn
    {
        [JsonProperty("sNome")]
        public string Nome { get; set; }

        [JsonProperty("sFantasia")]
        public string Fantasia { get; set; }

        [JsonProperty("sEndereco")]
        public string Endereco { get; set; }

        [JsonProperty("sBairro")]
        public string Bairro { get; set; }

        /// <summary>
        /// Kept as a string, which keeps any leading zeros that a numeric type would drop.
        /// </summary>
        [JsonProperty("sCep")]
        public string Cep { get; set; }

        [JsonProperty("sCnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("sIe")]
        public string Ie { get; set; }

        [JsonProperty("sNumero")]
        public string Numero { get; set; }

        [JsonProperty("sCidade")]
        public string Cidade { get; set; }

        [JsonProperty("sEstado")]
        public string Estado { get; set; }
    }

    public class EmissaoItemNfeReturn
    {
        [JsonProperty("iCod")]
        public int Codigo { get; set; }

        [JsonProperty("sDescricao")]
        public string Descricao { get; set; }

        /// <summary>
        /// A double, so fractional quantities deserialize without loss.
        /// </summary>
        [JsonProperty("nQtd")]
        public double Quantidade { get; set; }

        [JsonProperty("nValorUnitario")]
        public double ValorUnitario { get; set; }

        [JsonProperty("nTotal")]
        public double Total { get; set; }

        /// <summary>
        /// Holds the string under "sUN"; the per-unit price is ValorUnitario.
        /// </summary>
        [JsonProperty("sUN")]
        public string Unitario { get; set; }
    }

    public class EmissaoNfeReturn
    {
        [JsonProperty("iPedido")]
        public int Pedido_Id { get; set; }

        [JsonProperty("sChave")]
        public string Chave { get; set; }

        [JsonProperty("sTipoOp")]
        public string TipoOp { get; set; }

        [JsonProperty("sRespostaServidor")]
        public string RespostaServidor { get; set; }

        [JsonProperty("iSituacao")]
        public int Situacao { get; set; }

        [JsonProperty("sNumero")]
        public string Numero { get; set; }

        [JsonProperty("sSerie")]
        public string Serie { get; set; }

        /// <summary>
        /// An absent key leaves DateTime.MinValue, while an explicit JSON null cannot go into a
        /// non-nullable DateTime and makes Json.NET throw; the same holds for DataAutorizacao.
        /// </summary>
        [JsonProperty("dEmissao")]
        public DateTime Emissao { get; set; }

        [JsonProperty("dtAutorizacao")]
        public DateTime DataAutorizacao { get; set; }

        /// <summary>
        /// Emitente and Remetente share one type and stay null when their key is missing.
        /// </summary>
        [JsonProperty("stEmitente")]
        public EmissaoClienteNfeReturn Emitente { get; set; }

        [JsonProperty("stRemetente")]
        public EmissaoClienteNfeReturn Remetente { get; set; }

        [JsonProperty("sProtocolo")]
        public string Protocolo { get; set; }

        [JsonProperty("sNaturezaOp")]
        public string NaturezaOp { get; set; }

        [JsonProperty("nTotal")]
        public double Total { get; set; }

        [JsonProperty("nPis")]
        public double Pis { get; set; }

        /// <summary>
        /// Filled from "nCofins"; the property name differs from the key, so search by the key when
        /// tracing this field.
        /// </summary>
        [JsonProperty("nCofins")]
        public double Confis { get; set; }

        [JsonProperty("nTotalNf")]
        public double TotalNf { get; set; }

        [JsonProperty("sObservacao")]
        public string Observacao { get; set; }

        [JsonProperty("sObserFisco")]
        public string ObservacaoFisco { get; set; }

        [JsonProperty("nIcmsSt")]
        public double IcmsSt { get; set; }

        [JsonProperty("nIcms")]
        public double Icms { get; set; }

        /// <summary>
        /// Null when "stProdutos" is absent, so code iterating the items must check for that.
        /// </summary>
        [JsonProperty("stProdutos")]
        public List<EmissaoItemNfeReturn> Itens { get; set; }
    }
}
