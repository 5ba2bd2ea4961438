/*
 * Declares report builders that each return a string for an order, a boleto or an order summary,
 * and each accept an optional external card path.
 */
using VelmeLia.Core.Models;
using VelmeLia.Database.Collections;

namespace VelmeLia.Interfaces
{
    public interface IReportGeneration
    {
        /// <summary>
        /// The optional arguments default to null or a quantity of 1, so a caller can pass only the
        /// order.
        /// </summary>
        string Create(Pedidos order, string externalCardPath = null, Boleto boleto = null, int quantity = 1, OrderResumeData orderResumeData = null);
        string Boleto(Pedidos order, string externalCardPath = null, Boleto boleto = null);
        string Order(Pedidos order, string externalCardPath = null, int quantity = 1);
        string OrderResume(OrderResumeData orderResumeData, string externalCardPath = null, int quantity = 1);
    }
}
