/*
 * Shapes for deserializing the JSON answer of a CNPJ company lookup. CnpjResult holds the
 * company's registration, address and status fields, with nested lists of activities and partners,
 * and single objects for the Simples and SIMEI tax regimes and for billing flags. Date fields that
 * may be missing are nullable DateTime, while dates such as opening and status dates stay as
 * strings and are not parsed.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace VelmeLia.Core.Models
{
    public class CnpjResult
    {
        /// <summary>
        /// The class does no checking of this text; callers decide from it whether the other fields
        /// are meaningful.
        /// </summary>
        [JsonProperty("status")]
        public string Status { get; set; }

        /// <summary>
        /// Sent with status "ERROR" only, telling why the CNPJ was not found.
        /// </summary>
        [JsonProperty("message")]
        public string Message { get; set; }

        /// <summary>
        /// Nullable so a missing or null value deserializes to null instead of failing.
        /// </summary>
        [JsonProperty("ultima_atualizacao")]
        public DateTime? UltimaAtualizacao { get; set; }

        [JsonProperty("cnpj")]
        public string Cnpj { get; set; }

        [JsonProperty("tipo")]
        public string Tipo { get; set; }

        [JsonProperty("porte")]
        public string Porte { get; set; }

        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("fantasia")]
        public string Fantasia { get; set; }

        /// <summary>
        /// Opening date kept as the raw string; Json.NET does not convert it, so any parsing and
        /// its format are up to the caller.
        /// </summary>
        [JsonProperty("abertura")]
        public string Abertura { get; set; }

        /// <summary>
        /// The main activity arrives as a list of code and text pairs, like the secondary ones.
        /// </summary>
        [JsonProperty("atividade_principal")]
        public List<Atividade> AtividadePrincipal { get; set; }

        [JsonProperty("atividades_secundarias")]
        public List<Atividade> AtividadesSecundarias { get; set; }

        [JsonProperty("natureza_juridica")]
        public string NaturezaJuridica { get; set; }

        [JsonProperty("logradouro")]
        public string Logradouro { get; set; }

        [JsonProperty("numero")]
        public string Numero { get; set; }

        [JsonProperty("complemento")]
        public string Complemento { get; set; }

        [JsonProperty("cep")]
        public string Cep { get; set; }

        [JsonProperty("bairro")]
        public string Bairro { get; set; }

        [JsonProperty("municipio")]
        public string Municipio { get; set; }

        [JsonProperty("uf")]
        public string Uf { get; set; }

        [JsonProperty("email")]
        public string Email { get; set; }

        [JsonProperty("telefone")]
        public string Telefone { get; set; }

        [JsonProperty("efr")]
        public string Efr { get; set; }

        [JsonProperty("situacao")]
        public string Situacao { get; set; }

        [JsonProperty("data_situacao")]
        public string DataSituacao { get; set; }

        [JsonProperty("motivo_situacao")]
        public string MotivoSituacao { get; set; }

        [JsonProperty("situacao_especial")]
        public string SituacaoEspecial { get; set; }

        [JsonProperty("data_situacao_especial")]
        public string DataSituacaoEspecial { get; set; }

        /// <summary>
        /// Share capital kept as text, not as a number.
        /// </summary>
        [JsonProperty("capital_social")]
        public string CapitalSocial { get; set; }

        /// <summary>
        /// Partners list, each with name, qualification, country of origin and, when sent, the
        /// legal representative.
        /// </summary>
        [JsonProperty("qsa")]
        public List<Qsa> Qsa { get; set; }

        [JsonProperty("simples")]
        public Simples Simples { get; set; }

        [JsonProperty("simei")]
        public Simei Simei { get; set; }

        [JsonProperty("billing")]
        public Billing Billing { get; set; }
    }

    /// <summary>
    /// Activity entry: a code and its description text.
    /// </summary>
    public class Atividade
    {
        [JsonProperty("code")]
        public string Code { get; set; }

        [JsonProperty("text")]
        public string Text { get; set; }
    }

    public class Qsa
    {
        [JsonProperty("nome")]
        public string Nome { get; set; }

        [JsonProperty("qual")]
        public string Qual { get; set; }

        [JsonProperty("pais_origem")]
        public string PaisOrigem { get; set; }

        [JsonProperty("nome_rep_legal")]
        public string NomeRepLegal { get; set; }

        [JsonProperty("qual_rep_legal")]
        public string QualRepLegal { get; set; }
    }

    /// <summary>
    /// Simples regime status: Optante is false when the field is missing, and the dates stay null
    /// unless sent.
    /// </summary>
    public class Simples
    {
        [JsonProperty("optante")]
        public bool Optante { get; set; }

        [JsonProperty("data_opcao")]
        public DateTime? DataOpcao { get; set; }

        [JsonProperty("data_exclusao")]
        public DateTime? DataExclusao { get; set; }

        [JsonProperty("ultima_atualizacao")]
        public DateTime? UltimaAtualizacao { get; set; }
    }

    /// <summary>
    /// Same layout as Simples, used for the SIMEI regime.
    /// </summary>
    public class Simei
    {
        [JsonProperty("optante")]
        public bool Optante { get; set; }

        [JsonProperty("data_opcao")]
        public DateTime? DataOpcao { get; set; }

        [JsonProperty("data_exclusao")]
        public DateTime? DataExclusao { get; set; }

        [JsonProperty("ultima_atualizacao")]
        public DateTime? UltimaAtualizacao { get; set; }
    }

    /// <summary>
    /// Billing flags returned with the lookup, mapped as two booleans.
    /// </summary>
    public class Billing
    {
        [JsonProperty("free")]
        public bool Free { get; set; }

        [JsonProperty("database")]
        public bool Database { get; set; }
    }
}
