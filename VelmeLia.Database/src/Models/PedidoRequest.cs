/*
 * Builds the JSON payload for one order from a Pedidos object. It copies identifiers and dates and
 * computes the order value from item net values plus the order discount. Surcharge and discount
 * are turned into amounts through AcresDescValor, and the string defaults are replaced with the
 * keys of any option objects present. Each item is then converted through ItensRequest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using VelmeLia.Database.Collections;

namespace VelmeLia.Database.Models
{
    public class PedidoRequest
    {
        /// <summary>
        /// The string fields start as "" or "1", so they serialize with these values whenever they
        /// are not overwritten, for example when an option object on the order is null.
        /// </summary>
        [JsonProperty("sStatus")] public string Status { get; set; } = "";

        [JsonProperty("sCondicao")] public string CondicaoNome { get; set; } = "";

        [JsonProperty("sTabela")] public string Tabela { get; set; } = "";

        [JsonProperty("sForma")] public string Forma { get; set; } = "";

        [JsonProperty("sObservacoes")] public string Observacoes { get; set; } = "";

        [JsonProperty("sDevolvido")] public string Devolvido { get; set; } = "";

        [JsonProperty("sEstabelecimento")] public string Estabelecimento { get; set; } = "1";

        [JsonProperty("sMeioPagto")] public string FormaPagamento { get; set; } = "1";

        [JsonProperty("sOpcao")] public string Opcao { get; set; } = "1";

        [JsonProperty("sTipoOrcamento")] public string TipoOrcamento { get; set; } = "1";

        public PedidoRequest()
        {
        }

        /// <summary>
        /// A zero value short-circuits to 0. For a percentage, the value is applied to the gross
        /// total, so 10 percent of a TotalBruto of 300 gives 30. A fixed value is returned
        /// unchanged.
        /// </summary>
        public double AcresDescValor(Pedidos pedido, double valor, TipoValor tipo)
        {
            if (valor == 0)
            {
                return 0;
            }

            if (tipo == TipoValor.Porcentagem)
            {
                return (valor * pedido.TotalBruto) / 100;
            }

            return valor;
        }

        public PedidoRequest(Pedidos pedido)
        {
            // Empresa, Cliente, Vendedor, FormaPagamento and Itens on the order must all be
            // non-null, or construction throws a NullReferenceException.
            Empresa = pedido.Empresa.Id;
            Pedido = pedido.Id;
            Cliente = pedido.Cliente.Id;
            Vendedor = pedido.Vendedor.Id;
            Condicao = pedido.FormaPagamento.Id;
            Bonificacao = pedido.Bonificacao;

            // Net item values of 90 and 60 with an order ValorDesconto of 15 give 90 + 60 + 15 =
            // 165.
            VlrPedido = pedido.Itens.Sum(i => i.ValorLiquido) + pedido.ValorDesconto;
            Comanda = pedido.Comanda;

            SystemId = pedido.SystemId;
            Emissao = pedido.DataLancamento;
            Entrega = pedido.DataEntrega;
            Observacoes = string.IsNullOrEmpty(pedido.Observacao) ? "" : pedido.Observacao;


            VlrAcrescimo = AcresDescValor(pedido, pedido.Acrescimo, pedido.TipoAcrescimo);
            // Passing the discount through AcresDescValor means ValorDesconto always holds an
            // amount, even when the order discount is a percentage.
            ValorDesconto = AcresDescValor(pedido, pedido.Desconto, pedido.TipoDesconto);

            // Each key overrides its "1" default only when the matching object exists.
            if (pedido.Estabelecimento != null)
            {
                Estabelecimento = pedido.Estabelecimento.Key;
            }

            if (pedido.MeioPagamento != null)
            {
                FormaPagamento = pedido.MeioPagamento.Key;
            }

            if (pedido.Opcao != null)
            {
                Opcao = pedido.Opcao.Key;
            }

            if (pedido.TipoOrcamento != null)
            {
                TipoOrcamento = pedido.TipoOrcamento.Key;
            }

            // Item order is preserved, and every item must have a Produto for ItensRequest to
            // succeed.
            Itens = pedido.Itens.Select(i => new ItensRequest(i)).ToList();
        }

        /// <summary>
        /// Ok, VlrProdutos, DescPerconto, Percentual and UltUpdate are not set by the converting
        /// constructor and serialize with their default values.
        /// </summary>
        [JsonProperty("bOK")] public Boolean Ok { get; set; }
        [JsonProperty("iEmpresa")] public Int32 Empresa { get; set; }
        [JsonProperty("iPedido")] public Int32 Pedido { get; set; }
        [JsonProperty("iCliente")] public Int32 Cliente { get; set; }
        [JsonProperty("sComanda")] public String Comanda { get; set; }
        [JsonProperty("iVendedor")] public Int32 Vendedor { get; set; }
        [JsonProperty("iCondicao")] public Int32 Condicao { get; set; }
        [JsonProperty("nVlrProdutos")] public double VlrProdutos { get; set; }
        [JsonProperty("nDescPerconto")] public Double DescPerconto { get; set; }
        [JsonProperty("nValorDesconto")] public Double ValorDesconto { get; set; }
        [JsonProperty("nVlrPedido")] public Double VlrPedido { get; set; }
        [JsonProperty("dEmissao")] public DateTime Emissao { get; set; }
        [JsonProperty("dEntrega")] public DateTime Entrega { get; set; }
        [JsonProperty("nPercentual")] public Double Percentual { get; set; }
        [JsonProperty("nVlrAcrescimo")] public Double VlrAcrescimo { get; set; }
        [JsonProperty("vtItens")] public IList<ItensRequest> Itens { get; set; }
        [JsonProperty("sBonificacao")] public String Bonificacao { get; set; }
        [JsonProperty("iIdSistema")] public Int32 SystemId { get; set; }
        [JsonProperty("dtUlAlteracao")] public DateTime UltUpdate { get; set; }
    }
}
