/*
 * One entry that DialogsHelper.Pesquisar hands to PesquisarDialog. Its title and description
 * default to empty strings.
 */
namespace VelmeLia.Models
{
    public class Pesquisar<T>
    {
        public string Titulo { get; set; } = "";
        public string Descricao { get; set; } = "";

        public T Item { get; set; }
    }
}
