/*
 * An integer quantity paired with a double value total.
 */
namespace VelmeLia.Models
{
    public class VendaTotais
    {
        public int Quantidade { get; set; }
        public double Valor { get; set; }
    }
}
