/*
 * Code-behind page whose constructor builds its controls from the paired XAML.
 */
using System.CodeDom.Compiler;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views.Comanda
{
    public partial class ComandaPage : ContentPage
    {
        public ComandaPage()
        {
            // Named XAML controls stay null until this runs.
            InitializeComponent();
        }
    }
}
