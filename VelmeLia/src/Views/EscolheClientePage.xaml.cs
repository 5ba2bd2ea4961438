using VelmeLia.Renders;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheClientePage : CustomContentPage
    {
        /// <summary>
        /// Page for picking the sale's customer; bindings are resolved against the view model Prism
        /// autowires.
        /// </summary>
        public EscolheClientePage()
        {
            // Builds the page from its XAML; named elements stay null before this call.
            InitializeComponent();
            // The customer card of ClienteTemplate, with "Mais Informações" and "Ultimos
            // pedidos", is the row the list shows.
            listClientes.ItemTemplate = new DataTemplate(new ClienteTemplate { parentValues = new object[] { this } }.LoadDataTemplate);
        }

        private sealed partial class ClienteTemplate
        {
            /// <summary>
            /// The elements around the template, nearest first, where its resources and names are
            /// looked up.
            /// </summary>
            internal object[] parentValues;
        }
    }
}
