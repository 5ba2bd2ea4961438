/*
 * One past purchase of a product with id, price, date and quantity; the constructor sets all four,
 * and the public setters still allow later changes.
 */
using System;

namespace VelmeLia.Core.Models
{
	public class ProductsBuyed
    {
        public int ProductId { get; set; }
        public double Price { get; set; }
        public DateTime Date { get; set; }
        public double Quantity { get; set; }

        public ProductsBuyed(int productId, double price, DateTime date, double quantity)
        {
            ProductId = productId;
            Price = price;
            Date = date;
            Quantity = quantity;
        }
    }
}
