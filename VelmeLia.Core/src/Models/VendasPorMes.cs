/*
 * Two plain result rows: a month label with its total, and a count with a value.
 */
using System;

namespace VelmeLia.Core.Models
{
    public class VendasPorMes
    {
        public string Mes { get; set; }
        public Double Total { get; set; }
    }

    public class VendaTotais
    {
        public int Quantidade { get; set; }
        public double Valor { get; set; }
    }
}
