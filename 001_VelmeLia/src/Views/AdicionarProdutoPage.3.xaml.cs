using VelmeLia.ViewModels;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdicionarProdutoPage : ContentPage
    {
        /// <summary>
        /// Root grid built in code; later assigned as the page Content.
        /// </summary>
        private Grid Context;

        /// <summary>
        /// Every binding here resolves against the page BindingContext, the view model.
        /// </summary>
        private void InitializeComponent()
        {
            var filtroItem = new ToolbarItem { Text = "Filtro" };
            filtroItem.SetBinding(MenuItem.CommandProperty, nameof(AdicionarProdutoPageViewModel.FiltroCommand));
            ToolbarItems.Add(filtroItem);

            var onLoad = new EventToCommandBehavior { EventName = nameof(Appearing) };
            onLoad.SetBinding(EventToCommandBehavior.CommandProperty, nameof(AdicionarProdutoPageViewModel.OnLoadCommand));
            Behaviors.Add(onLoad);

            var carregando = new ActivityIndicator();
            carregando.SetBinding(ActivityIndicator.IsRunningProperty, nameof(AdicionarProdutoPageViewModel.IsLoading));
            carregando.SetBinding(VisualElement.IsVisibleProperty, nameof(AdicionarProdutoPageViewModel.IsLoading));

            var cabecalho = new Grid();
            cabecalho.SetBinding(BindableObject.BindingContextProperty, ".");
            cabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            cabecalho.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var pesquisa = new SearchBar();
            pesquisa.SetBinding(SearchBar.SearchCommandProperty, nameof(AdicionarProdutoPageViewModel.PesquisarCommand));
            pesquisa.SetBinding(SearchBar.TextProperty, nameof(AdicionarProdutoPageViewModel.Pesquisar), BindingMode.TwoWay);
            cabecalho.Children.Add(pesquisa, 0, 0);

            var codigoBarras = new Button { Text = "Código de barras" };
            codigoBarras.SetBinding(Button.CommandProperty, nameof(AdicionarProdutoPageViewModel.LerCodigoBarrasCommand));
            cabecalho.Children.Add(codigoBarras, 1, 0);

            var filtro = new StackLayout { Orientation = StackOrientation.Horizontal };
            filtro.SetBinding(VisualElement.IsVisibleProperty, nameof(AdicionarProdutoPageViewModel.FiltroOpen));

            var ordenarCodigo = new StackLayout { Orientation = StackOrientation.Horizontal };
            var tapCodigo = new TapGestureRecognizer();
            tapCodigo.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AdicionarProdutoPageViewModel.TrocarOrdenacaoCommand));
            ordenarCodigo.GestureRecognizers.Add(tapCodigo);
            var codigoSelect = new CheckBox { InputTransparent = true };
            codigoSelect.SetBinding(CheckBox.IsCheckedProperty, nameof(AdicionarProdutoPageViewModel.FiltroCodigoSelect), BindingMode.TwoWay);
            ordenarCodigo.Children.Add(codigoSelect);
            ordenarCodigo.Children.Add(new Label { Text = "Código", VerticalOptions = LayoutOptions.Center });
            filtro.Children.Add(ordenarCodigo);

            var ordenarNome = new StackLayout { Orientation = StackOrientation.Horizontal };
            var tapNome = new TapGestureRecognizer();
            tapNome.SetBinding(TapGestureRecognizer.CommandProperty, nameof(AdicionarProdutoPageViewModel.TrocarOrdenacaoCommand));
            ordenarNome.GestureRecognizers.Add(tapNome);
            var nomeSelect = new CheckBox { InputTransparent = true };
            nomeSelect.SetBinding(CheckBox.IsCheckedProperty, nameof(AdicionarProdutoPageViewModel.FiltroNomeSelect), BindingMode.TwoWay);
            ordenarNome.Children.Add(nomeSelect);
            ordenarNome.Children.Add(new Label { Text = "Nome", VerticalOptions = LayoutOptions.Center });
            filtro.Children.Add(ordenarNome);

            var produtos = new CollectionView { SelectionMode = SelectionMode.Single };
            produtos.SetBinding(ItemsView.ItemsSourceProperty, nameof(AdicionarProdutoPageViewModel.Lista));
            produtos.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(AdicionarProdutoPageViewModel.ProdutoSelecionado), BindingMode.TwoWay);
            produtos.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, nameof(AdicionarProdutoPageViewModel.EscolheProdutoCollectionCommand));

            Context = new Grid();
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Context.Children.Add(carregando, 0, 0);
            Context.Children.Add(cabecalho, 0, 1);
            Context.Children.Add(filtro, 0, 2);
            Context.Children.Add(produtos, 0, 3);

            Content = Context;
        }
    }
}
