/*
 * Plain invoice data: a header, two NotaFiscalPessoa parties and a list of NotaFiscalItem lines.
 * No class here has JSON or LiteDB attributes, so serializers use the property names unchanged.
 * Pedidos holds one of these but leaves it out of its JSON. Every total is a stored value, and
 * none is computed from the items.
 */
using System;
using System.Collections.Generic;

namespace VelmeLia.Database.Collections
{
    public class NotaFiscal
    {
        public string Chave { get; set; }
        public string TipoOp { get; set; }
        public string Numero { get; set; }
        public string Serie { get; set; }
        public DateTime Emissao { get; set; }
        public DateTime DataAutorizacao { get; set; }
        public NotaFiscalPessoa Emitente { get; set; }
        public NotaFiscalPessoa Remetente { get; set; }        
        public string Protocolo { get; set; }
        public string NaturezaOp { get; set; }
        /// <summary>
        /// Total and TotalNf are separate stored figures, and neither is derived from the other or
        /// from Itens.
        /// </summary>
        public double Total { get; set; }
        public double Pis { get; set; }
        public double Confis { get; set; }
        public double TotalNf { get; set; }
        public string Observacao { get; set; }
        public string ObservacaoFisco { get; set; }
        public double Icms { get; set; }
        public double IcmsSt { get; set; }

        /// <summary>
        /// No constructor creates this list, so it stays null until it is assigned.
        /// </summary>
        public List<NotaFiscalItem> Itens { get; set; }
    }

    public class NotaFiscalItem
    {
        public int Codigo { get; set; }
        public string Descricao { get; set; }
        public double Quantidade { get; set; }
        public double ValorUnitario { get; set; }
        /// <summary>
        /// Stored as received; it is not recomputed as Quantidade × ValorUnitario.
        /// </summary>
        public double Total { get; set; }
        public string Unidade { get; set; }
    }

    /// <summary>
    /// The same shape serves both Emitente and Remetente.
    /// </summary>
    public class NotaFiscalPessoa
    {
        public string Nome { get; set; }
        public string Fantasia { get; set; }
        public string Endereco { get; set; }
        public string Bairro { get; set; }
        public string Cep { get; set; }
        public string Cnpj { get; set; }
        public string Ie { get; set; }
        public string Numero { get; set; }
        public string Cidade { get; set; }
        public string Estado { get; set; }
    }
} 
