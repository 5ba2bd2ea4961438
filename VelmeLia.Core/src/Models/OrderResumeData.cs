/*
 * Summary data as two lists of name and value pairs, one per customer and one per payment method;
 * no constructor creates the lists, so both start null.
 */
using System.Collections.Generic;

namespace VelmeLia.Core.Models
{
    public class OrderResumeCustomer
    {
        public string Name { get; set; }
        public double Value { set; get; }
    }

    public class OrderResumePaymentMethod
    {
        public string Name { get; set; }
        public double Value { set; get; }
    }

    public class OrderResumeData
    {
        public List<OrderResumeCustomer> Customer { set; get; }
        public List<OrderResumePaymentMethod> PaymentMethods { set; get; }
    }
}
