/*
 * Xamarin.Forms list cell that shows one ProdutosPedido, received through the bindable Produto
 * property, in its compiled XAML layout.
 */
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.ViewCells
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProdutosPedidoViewCell : ViewCell
    {
        public static BindableProperty ProdutoProperty =
            BindableProperty.Create(nameof(Produto),
                typeof(ProdutosPedido),
                typeof(object),
                default(ProdutosPedido),
                BindingMode.OneWay);

        public ProdutosPedido Produto
        {
            get { return (ProdutosPedido)GetValue(ProdutoProperty); }
            set { SetValue(ProdutoProperty, value); }
        }

        /// <summary>
        /// Read from the static company setting on each access and never raises a change
        /// notification, so bindings keep the value they first read.
        /// </summary>
        public bool ExibirSaldo => AuthService.Empresa.ExibeEstoque;

        public ProdutosPedidoViewCell()
        {
            InitializeComponent();
        }
    }
}
