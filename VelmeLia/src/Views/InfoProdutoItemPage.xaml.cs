/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class InfoProdutoItemPage : ContentPage
	{
		public InfoProdutoItemPage()
		{
			// Builds the controls declared in the XAML; named elements are unset before this runs.
			InitializeComponent();
		}
	}
}
