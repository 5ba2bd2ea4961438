/*
 * Groups the criteria of a query: two date ranges, each paired with its own on/off flag, plus
 * city, customer, two further filters and a sort-reversal switch. There is no parameterless
 * constructor, so every caller must pass every criterion except revertOrder, which defaults to
 * false. SomenteBonificados is a string while SomenteAtualizados is a bool, so the two are not set
 * the same way.
 */
using System;

using VelmeLia.Database.Collections;

namespace VelmeLia.Core.Models
{
    public class FiltroConsulta
    {
        #region Properties

        public string Cidade { get; set; }
        public DateTime DataInicial { get; set; }
        public DateTime DataFinal { get; set; }
        public DateTime DataInicialFaturamento { get; set; }
        public DateTime DataFinalFaturamento { get; set; }
        public Clientes Cliente { get; set; }
        public bool SomenteAtualizados { get; set; }
        public string SomenteBonificados { get; set; }
        public bool IsUseDateFilter { get; set; }
        public bool IsUseDateFilterFaturamento { get; set; }
        public bool RevertOrder { get; set; }

        #endregion Properties

        #region Constructor

        /// <summary>
        /// Stores the dates whatever the flags say, and checks nothing: a start after its end, a
        /// null cidade or a null cliente are kept as given.
        /// </summary>
        public FiltroConsulta(bool isUseDateFilter, DateTime dataInicial, DateTime dataFinal, bool isUseDateFilterFaturamento, DateTime dataInicialFaturamento, DateTime dataFinalFaturamento,
            string cidade, Clientes cliente, bool somenteAtualizados, string somenteBonificados, bool revertOrder = false)
        {
            Cidade = cidade;
            DataInicial = dataInicial;
            DataFinal = dataFinal;
            DataInicialFaturamento = dataInicialFaturamento;
            DataFinalFaturamento = dataFinalFaturamento;
            Cliente = cliente;
            SomenteAtualizados = somenteAtualizados;
            SomenteBonificados = somenteBonificados;
            IsUseDateFilter = isUseDateFilter;
            IsUseDateFilterFaturamento = isUseDateFilterFaturamento;
            RevertOrder = revertOrder;
        }

        #endregion Constructor
    }
}
