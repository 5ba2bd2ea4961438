namespace VelmeLia.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class AdicionarProdutoPage : Xamarin.Forms.ContentPage
    {
        public AdicionarProdutoPage()
        {
            // Builds the page in code (no XAML); Context stays null until this runs.
            InitializeComponent();
        }

        private sealed partial class ProdutoTemplate
        {
            /// <summary>
            /// The elements around the row template, nearest first, where its resources and names
            /// are looked up.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
