/*
 * Builds the product page UI in code. A LoadingView wraps everything: its load command and loading
 * flag are bound to the view model, and it shows a spinner with a label while loading, then the
 * Context grid. That grid holds a search bar with a barcode button, a frame of two sort buttons
 * shown by FiltroOpen, and a single-selection CollectionView bound to Lista. Prism's
 * ViewModelLocator attaches the view model, and the controls bind to its members by name, so
 * renaming one breaks the binding without an error.
 */
using Prism.Mvvm;
using VelmeLia.Controls;
using VelmeLia.Converters;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelmeLia.Views
{
    public partial class AdicionarProdutoPage : ContentPage
    {
        /// <summary>
        /// The existing name scope is reused if present, so Context is registered where the page
        /// looks names up. Context is built completely and only then handed to the LoadingView as
        /// its finished content.
        /// </summary>
        private void InitializeComponent()
        {
            var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
            NameScope.SetNameScope(this, nameScope);

            SetValue(ViewModelLocator.AutowireViewModelProperty, true);
            Visual = VisualMarker.Material;
            Title = "Produtos";

            var filtroIcon = new FontImageSource
            {
                Glyph = "\uEF29",
                Size = 18,
                Color = Color.White
            };
            filtroIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IcoFont");

            var filtroItem = new ToolbarItem
            {
                Text = "Filtros",
                IconImageSource = filtroIcon
            };
            filtroItem.SetBinding(MenuItem.CommandProperty, "FiltroCommand");
            ToolbarItems.Add(filtroItem);

            var resources = new ResourceDictionary
            {
                { "isLessThanConverter", new IsLessThanConverter() },
                { "toStreamConverter", new ToStreamConverter() },
                { "invertBoolConverter", new InvertedBoolConverter() }
            };
            Resources.Add(resources);

            var normalState = new VisualState { Name = "Normal" };
            var selectedState = new VisualState { Name = "Selected" };
            selectedState.Setters.Add(new Setter
            {
                Property = VisualElement.BackgroundColorProperty,
                Value = Color.FromHex("#E8E8E8")
            });
            var commonStates = new VisualStateGroup { Name = "CommonStates" };
            commonStates.States.Add(normalState);
            commonStates.States.Add(selectedState);

            var gridCollectionStyle = new Style(typeof(Grid)) { Class = "GridCollection" };
            gridCollectionStyle.Setters.Add(new Setter
            {
                Property = VisualStateManager.VisualStateGroupsProperty,
                Value = new VisualStateGroupList { commonStates }
            });
            Resources.Add(gridCollectionStyle);

            var loadingView = new LoadingView();
            loadingView.SetBinding(LoadingView.OnLoadCommandProperty, "OnLoadCommand");
            loadingView.SetBinding(LoadingView.IsLoadingProperty, "IsLoading");

            var loadingContent = new StackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.CenterAndExpand
            };
            loadingContent.Children.Add(new ActivityIndicator
            {
                IsRunning = true,
                Color = (Color)Application.Current.Resources["PrimaryColor"]
            });
            loadingContent.Children.Add(new Label
            {
                Text = "Carregando produtos...",
                FontAttributes = FontAttributes.Bold,
                TextColor = new Color(0.8, 0.8, 0.8, 1)
            });
            loadingView.SetValue(LoadingView.ContentLoadingProperty, loadingContent);

            Context = new Grid
            {
                StyleId = "Context",
                BackgroundColor = (Color)Application.Current.Resources["DarkPrimaryColor"],
                Padding = new Thickness(0, 0, 0, 10)
            };
            nameScope.RegisterName("Context", Context);
            Context.SetBinding(BindingContextProperty, new Binding("."));
            Context.RowDefinitions.Add(new RowDefinition { Height = new GridLength(50) });
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            Context.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            Context.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Context.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            Context.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });

            var searchBar = new VelmeLia.Controls.SearchBar.SearchBar { TimeSearchDelay = 100 };
            Grid.SetColumnSpan(searchBar, 2);
            searchBar.SetBinding(VelmeLia.Controls.SearchBar.SearchBar.OnSearchCommandProperty, "PesquisarCommand");
            searchBar.SetBinding(VelmeLia.Controls.SearchBar.SearchBar.SearchTextProperty, "Pesquisar");
            searchBar.SetValue(VelmeLia.Controls.SearchBar.SearchBar.SearchPlaceholderProperty, "Pesquisar");
            Context.Children.Add(searchBar);

            var codigoBarrasIcon = new FontImageSource
            {
                Glyph = "\uE963",
                Size = 25,
                Color = Color.White
            };
            codigoBarrasIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IcoFont");

            var codigoBarrasButton = new ImageButton
            {
                BackgroundColor = Color.Transparent,
                WidthRequest = 30,
                HeightRequest = 30,
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 10, 0),
                Source = codigoBarrasIcon
            };
            Grid.SetColumn(codigoBarrasButton, 2);
            codigoBarrasButton.SetBinding(ImageButton.CommandProperty, "LerCodigoBarrasCommand");
            Context.Children.Add(codigoBarrasButton);

            var filtroGrid = new Grid();
            filtroGrid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(54) });
            filtroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            filtroGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var codigoButton = CriarBotaoOrdenacao("Codigo", "FiltroCodigoSelect", "1");
            filtroGrid.Children.Add(codigoButton);

            var nomeButton = CriarBotaoOrdenacao("Nome", "FiltroNomeSelect", "2");
            Grid.SetColumn(nomeButton, 1);
            filtroGrid.Children.Add(nomeButton);

            var filtroFrame = new Frame
            {
                BackgroundColor = Color.Transparent,
                Padding = new Thickness(8),
                Content = filtroGrid
            };
            Grid.SetRow(filtroFrame, 1);
            Grid.SetColumnSpan(filtroFrame, 3);
            filtroFrame.SetBinding(IsVisibleProperty, "FiltroOpen");
            Context.Children.Add(filtroFrame);

            var produtosView = new CollectionView
            {
                SelectionMode = SelectionMode.Single,
                ItemTemplate = new DataTemplate(new ProdutoTemplate { parentValues = new object[] { this } }.LoadDataTemplate)
            };
            Grid.SetRow(produtosView, 2);
            Grid.SetColumnSpan(produtosView, 3);
            produtosView.SetBinding(ItemsView.ItemsSourceProperty, "Lista");
            produtosView.SetBinding(SelectableItemsView.SelectedItemProperty, "ProdutoSelecionado");
            produtosView.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, "EscolheProdutoCollectionCommand");
            Context.Children.Add(produtosView);

            loadingView.SetValue(LoadingView.ContentCompleteProperty, Context);
            Content = loadingView;
        }

        /// <summary>
        /// Both sort buttons share TrocarOrdenacaoCommand. The parametro value, "1" for Codigo or
        /// "2" for Nome, tells the command which button was pressed, while estadoPath binds each
        /// button's own State.
        /// </summary>
        private static VelmeLia.Controls.TriStateButton.TriStateButton CriarBotaoOrdenacao(string texto, string estadoPath, string parametro)
        {
            // The ResourceDictionary indexer throws if DefaultColor or SquaredBtn is missing from
            // the application resources.
            var button = new VelmeLia.Controls.TriStateButton.TriStateButton
            {
                Text = texto,
                CornerRadius = 0,
                BackgroundColorSelected = (Color)Application.Current.Resources["DefaultColor"],
                Style = (Style)Application.Current.Resources["SquaredBtn"],
                HorizontalOptions = LayoutOptions.FillAndExpand,
                CommandParameter = parametro
            };
            // These local values take precedence over any setters in the SquaredBtn style.
            button.SetValue(VelmeLia.Controls.TriStateButton.TriStateButton.BorderColorSelectedProperty, Color.Black);
            button.SetValue(VelmeLia.Controls.TriStateButton.TriStateButton.BorderWidthSelectedProperty, 2d);
            button.SetValue(VelmeLia.Controls.TriStateButton.TriStateButton.TextColorSelectedProperty, Color.WhiteSmoke);
            button.SetBinding(Button.CommandProperty, "TrocarOrdenacaoCommand");
            button.SetBinding(VelmeLia.Controls.TriStateButton.TriStateButton.StateProperty, estadoPath);
            return button;
        }

        /// <summary>
        /// Builds one two-column product row and returns the Grid as object.
        /// </summary>
        private static object CriarItemProduto()
        {
            var itemGrid = new Grid { ColumnSpacing = 0 };
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            itemGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var codigoLabel = new Label { Margin = new Thickness(10, 0, 0, 0) };
            codigoLabel.SetBinding(Label.TextProperty, "CodigoProduto");
            itemGrid.Children.Add(codigoLabel);

            var nomeLabel = new Label
            {
                LineBreakMode = LineBreakMode.TailTruncation,
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(5, 0, 0, 0)
            };
            Grid.SetColumn(nomeLabel, 1);
            nomeLabel.SetBinding(Label.TextProperty, "NomeProduto");
            itemGrid.Children.Add(nomeLabel);

            var unidadeLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                TextColor = Color.FromRgba(127, 127, 127, 255),
                Margin = new Thickness(10, 4, 0, 0)
            };
            unidadeLabel.SetBinding(Label.TextProperty, "UnidadeDeVenda");
            itemGrid.Children.Add(unidadeLabel);

            // No rows are defined, so the code, unit and barcode labels all share column 0. Top
            // margins of 0, 4 and 27 stack them vertically instead of overlapping.
            var codigoBarrasLabel = new Label
            {
                HorizontalOptions = LayoutOptions.Start,
                VerticalOptions = LayoutOptions.CenterAndExpand,
                Margin = new Thickness(10, 27, 0, 0)
            };
            codigoBarrasLabel.SetBinding(Label.TextProperty, "CodigoDeBarras");
            itemGrid.Children.Add(codigoBarrasLabel);

            var quantidadeLabel = new Label
            {
                VerticalOptions = LayoutOptions.End,
                HorizontalOptions = LayoutOptions.Center,
                HorizontalTextAlignment = TextAlignment.End
            };
            quantidadeLabel.SetBinding(Label.TextProperty, "Quantidade");

            var quantidadeIcon = new FontImageSource
            {
                Glyph = "\uEF7A",
                Color = Color.DarkGray,
                Size = 11
            };
            quantidadeIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IcoFont");

            // This layout is also in column 0, and EndAndExpand places the quantity and its icon
            // at the right end of that column.
            var quantidadeLayout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.EndAndExpand,
                VerticalOptions = LayoutOptions.Center,
                Padding = new Thickness(0, 8, 6, 8),
                Spacing = 0
            };
            quantidadeLayout.Children.Add(quantidadeLabel);
            quantidadeLayout.Children.Add(new Image { Source = quantidadeIcon });
            itemGrid.Children.Add(quantidadeLayout);

            return itemGrid;
        }
    }
}
