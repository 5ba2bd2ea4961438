using VelmeLia.Database.Collections;
using VelmeLia.Enums;
using VelmeLia.Models;
using VelmeLia.Util;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisualizarPedidoPage : ContentPage
    {
    }
}
