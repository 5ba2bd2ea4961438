using Xamarin.Forms;

namespace VelmeLia.Views
{
    public partial class AdicionarProdutoPage : ContentPage
    {
        /// <summary>
        /// Root grid built in code; it becomes the loading view's completed content.
        /// </summary>
        private Grid Context;
    }
}
