/*
 * Loads the page's compiled XAML layout and fills its picker with three fixed filter choices: all,
 * sales only, or bonus only.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class FiltrosConsultaPage : ContentPage
    {
        public FiltrosConsultaPage()
        {
            InitializeComponent();
            // This must follow InitializeComponent, which creates pickerBonificacao from the XAML;
            // before that call the field is still null.
            pickerBonificacao.ItemsSource = new string[] {"Todos", "Somente Vendas", "Somente Bonificaçao"};
                        
        }

        private void CheckBox_CheckedChanged(object sender, CheckedChangedEventArgs e)
        {
        }

    }
}
