/*
 * Price row for one branch: the sale price and the three table prices. Id and ProdutoId are
 * excluded from JSON in both directions.
 */
using System;
using Newtonsoft.Json;

namespace VelmeLia.Database.Models
{
    public class PrecoProdutos
    {
        [JsonIgnore] public Int32 Id { get; set; }
        [JsonProperty("iFilialId")] public Int32 FilialId { get; set; }
        [JsonIgnore] public Int32 ProdutoId { get; set; }
        [JsonProperty("nPrecoVenda")] public Double PrecoVenda { get; set; }
        [JsonProperty("nTabA")] public Double TabelaA { get; set; }
        [JsonProperty("nTabB")] public Double TabelaB { get; set; }
        [JsonProperty("nTabC")] public Double TabelaC { get; set; }
    }
}
