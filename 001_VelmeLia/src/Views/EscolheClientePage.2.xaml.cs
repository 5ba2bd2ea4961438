using Prism.AppModel;
using VelmeLia.Controls;
using VelmeLia.Database.Collections;
using VelmeLia.Renders;
using VelmeLia.ViewModels;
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
		public EscolheClientePage ()
		{
			// Builds the compiled XAML tree; must run before any named element is used.
			InitializeComponent ();
		}
    }
}
