using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using VelmeLia.Core.Helpers;
using VelmeLia.Database.ViewModels;
using VelmeLia.Models;
using VelmeLia.ViewModels;
using Prism.Logging;
using VelmeLia.Services.Tasks;
using VelmeLia.Database.Collections;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class VisualizarPedidoPage : ContentPage
    {
        public VisualizarPedidoPage()
        {

            InitializeComponent();

            // The rows must exist before the content is shifted, and they rely on the inherited
            // binding context for their values, so they can be built before a view model is
            // attached.
            CriarDetalhesPedido();

            // Starts the content one screen width to the right, so it is off screen until
            // something moves it back; this is the starting point of the slide-in from the right.
            this.Context.TranslationX = Granbase.ScreenWidth;

        }

        private void CriarDetalhesPedido()
        {
            // The order of these Add calls is the order shown on screen, because each row is
            // appended to Context in turn.
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.Total)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.PedidoSistema)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.Cliente)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.CondicaoPagamento)));
            // These four rows are shown only while IsTortaro is true, and the discount row below
            // is shown only while IsDescontoGeral is true.
            Context.Children.Add(CriarLinha(nameof(VisualizarPedidoPageViewModel.Estabelecimento), nameof(VisualizarPedidoPageViewModel.IsTortaro)));
            Context.Children.Add(CriarLinha(nameof(VisualizarPedidoPageViewModel.FormaPagamento), nameof(VisualizarPedidoPageViewModel.IsTortaro)));
            Context.Children.Add(CriarLinha(nameof(VisualizarPedidoPageViewModel.Opcao), nameof(VisualizarPedidoPageViewModel.IsTortaro)));
            Context.Children.Add(CriarLinha(nameof(VisualizarPedidoPageViewModel.TipoOrcamento), nameof(VisualizarPedidoPageViewModel.IsTortaro)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.DataEntrega)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.DataFaturamento)));
            Context.Children.Add(CriarLinha(nameof(VisualizarPedidoPageViewModel.DescAcresc), nameof(VisualizarPedidoPageViewModel.IsDescontoGeral)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.IsNfeGeradaMensagem)));
            Context.Children.Add(CriarLabel(nameof(VisualizarPedidoPageViewModel.Observacao)));

            var nfeButton = new Button();
            nfeButton.SetBinding(Button.TextProperty, nameof(VisualizarPedidoPageViewModel.TextNfeButton));
            nfeButton.SetBinding(Button.CommandProperty, nameof(VisualizarPedidoPageViewModel.ImprimirNfeCoommand));
            nfeButton.SetBinding(IsVisibleProperty, nameof(VisualizarPedidoPageViewModel.IsGeraNfe));
            Context.Children.Add(nfeButton);

            var boletoButton = new Button();
            // No Text is bound, so this button shows no caption unless one is set elsewhere.
            boletoButton.SetBinding(Button.CommandProperty, nameof(VisualizarPedidoPageViewModel.ImprimirBoletoCommand));
            boletoButton.SetBinding(IsVisibleProperty, nameof(VisualizarPedidoPageViewModel.IsGeraBoleto));
            Context.Children.Add(boletoButton);

            var itens = new ListView();
            itens.SetBinding(ListView.ItemsSourceProperty, nameof(VisualizarPedidoPageViewModel.Itens));
            Context.Children.Add(itens);

            var shareButton = new Button();
            shareButton.SetBinding(Button.CommandProperty, nameof(VisualizarPedidoPageViewModel.ShareCommand));
            Context.Children.Add(shareButton);
        }

        private static Label CriarLabel(string propriedade)
        {
            var label = new Label();
            label.SetBinding(Label.TextProperty, propriedade);
            return label;
        }

        /// <summary>
        /// Builds a label whose visibility is bound to a second property, so a row can be hidden
        /// without being removed.
        /// </summary>
        private static Label CriarLinha(string propriedade, string visibilidade)
        {
            var label = CriarLabel(propriedade);
            label.SetBinding(IsVisibleProperty, visibilidade);
            return label;
        }
        
    }
}
