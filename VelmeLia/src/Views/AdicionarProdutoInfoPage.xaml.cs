/*
 * Page whose entry handler turns emptied or zero-valued text into zero in the current culture's
 * currency format, and leaves all other text as typed.
 */
namespace VelmeLia.Views {
	using Acr.UserDialogs;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;


	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AdicionarProdutoInfoPage : ContentPage
	{
		public AdicionarProdutoInfoPage ()
		{
			InitializeComponent ();
		}

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(e.NewTextValue, out double val))
            {
                if(val == 0)
                    ((Entry)sender).Text = val.ToString("C");
            }
            else
            {
                // Null text fails the parse and does not equal the empty string, so it is left
                // unchanged.
                if (e.NewTextValue == "")
                    ((Entry)sender).Text = 0.ToString("C");
            }
        }
	}
}
