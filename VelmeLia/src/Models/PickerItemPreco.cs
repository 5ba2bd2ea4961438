/*
 * Name and price pair. The constructor requires both values, and there is no parameterless
 * constructor.
 */
namespace VelmeLia.Models
{
    public class PickerItemPreco
    {
        public PickerItemPreco(string nome, double preco)
        {
            Nome = nome;
            Preco = preco;
        }
        public string Nome { get; set; }
        public double Preco { get; set; }
    }
}
