/*
 * Pairs an integer Id with a city name string.
 */
namespace VelmeLia.Models
{
    public class PickerCidade
    {
        public int Id { get; set; }
        public string Cidade { get; set; }
    }
}
