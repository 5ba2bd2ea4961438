/*
 * A month label string paired with its double total.
 */
namespace VelmeLia.Models
{
    public class VendasPorMes
    {
        public string Mes { get; set; }
        public double Total { get; set; }
    }
}
