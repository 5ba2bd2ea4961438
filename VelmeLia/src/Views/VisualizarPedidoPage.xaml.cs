/*
 * Builds, in code, the visual for one item of an order's item list: a six-row, two-column grid
 * whose labels bind to the item's name, quantity, discount, addition, promotional and unit prices
 * and total, plus a tag whose visibility is bound to the item's IdPromocao. The page itself only
 * initializes its XAML; the nested loader holds the page so it can reach an element and resources
 * registered on it. Each LoadDataTemplate call returns a new, independent grid, and tapping it
 * sends the item to a command taken from the BindingContext of the page element named "Context".
 */
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelmeLia.Views
{
    [Xamarin.Forms.Xaml.XamlCompilation(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class VisualizarPedidoPage : ContentPage
    {
        public VisualizarPedidoPage()
        {
            InitializeComponent();
        }

        private sealed class ItemTemplateLoader
        {
            /// <summary>
            /// Kept so the template can look up the "Context" element and the page's resources when
            /// a grid is built, not when the loader is constructed.
            /// </summary>
            private readonly VisualizarPedidoPage page;

            internal ItemTemplateLoader(VisualizarPedidoPage page)
            {
                this.page = page;
            }

            internal object LoadDataTemplate()
            {
                // Computed once per call and shared by every label, so all text in one item uses
                // the same platform small size.
                var smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

                var gridCollection = new Grid
                {
                    StyleId = "gridCollection",
                    Padding = new Thickness(5),
                    ColumnSpacing = 8,
                    RowSpacing = 5
                };
                // Each grid gets its own scope, so the name "gridCollection" resolves within one
                // item's visual without clashing with the same name in other items.
                INameScope nameScope = new NameScope();
                NameScope.SetNameScope(gridCollection, nameScope);
                nameScope.RegisterName("gridCollection", gridCollection);

                var tap = new TapGestureRecognizer();
                // The command comes from the BindingContext of the page element named "Context",
                // not from the grid's own context, which holds the item; the item itself, bound
                // with ".", is passed as the command parameter.
                tap.SetBinding(TapGestureRecognizer.CommandProperty,
                    new Binding("BindingContext.ProdutoItemSelectCommand", source: page.FindByName("Context")));
                tap.SetBinding(TapGestureRecognizer.CommandParameterProperty, new Binding("."));
                gridCollection.GestureRecognizers.Add(tap);

                // Two star columns split the width evenly, so column 1 labels with End alignment
                // sit at the right edge of the row.
                gridCollection.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                gridCollection.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

                // Fixed heights give 22 + 5×20 = 122, plus 5 gaps of 5 and 10 of padding, for a
                // total item height of 157.
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 22 });
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 20 });
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 20 });
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 20 });
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 20 });
                gridCollection.RowDefinitions.Add(new RowDefinition { Height = 20 });

                var nomeLabel = new Label
                {
                    FontAttributes = FontAttributes.Bold,
                    FontSize = smallSize,
                    HorizontalOptions = LayoutOptions.FillAndExpand,
                    LineBreakMode = LineBreakMode.TailTruncation,
                    VerticalOptions = LayoutOptions.StartAndExpand
                };
                Grid.SetRow(nomeLabel, 0);
                // Spans both columns and truncates at the tail, so a long product name stays on
                // row 0.
                Grid.SetColumnSpan(nomeLabel, 2);
                nomeLabel.SetBinding(Label.TextProperty, new Binding("ProdutoNomeCompleto"));
                gridCollection.Children.Add(nomeLabel);

                var quantidadeLabel = new Label { FontSize = smallSize };
                Grid.SetRow(quantidadeLabel, 1);
                Grid.SetColumn(quantidadeLabel, 0);
                quantidadeLabel.SetBinding(Label.TextProperty, new Binding("Quantidade", stringFormat: "Quantidade: {0}"));
                gridCollection.Children.Add(quantidadeLabel);

                var descontoLabel = new Label { FontSize = smallSize };
                Grid.SetRow(descontoLabel, 2);
                Grid.SetColumn(descontoLabel, 0);
                // Binds the whole item rather than one property; the converter receives it with
                // the parameter "desconto", and its result fills the "Desconto: {0}" format.
                descontoLabel.SetBinding(Label.TextProperty, new Binding(".",
                    converter: (IValueConverter)FindResource("itensValorTipoConverter"),
                    converterParameter: "desconto",
                    stringFormat: "Desconto: {0}"));
                gridCollection.Children.Add(descontoLabel);

                var acrescimoLabel = new Label
                {
                    FontSize = smallSize,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(acrescimoLabel, 2);
                Grid.SetColumn(acrescimoLabel, 1);
                // Uses the same converter as the discount label, told apart only by the parameter
                // "acrescimo".
                acrescimoLabel.SetBinding(Label.TextProperty, new Binding(".",
                    converter: (IValueConverter)FindResource("itensValorTipoConverter"),
                    converterParameter: "acrescimo",
                    stringFormat: "Acréscimo: {0}"));
                gridCollection.Children.Add(acrescimoLabel);

                var descontoPromoLabel = new Label { FontSize = smallSize };
                Grid.SetRow(descontoPromoLabel, 3);
                Grid.SetColumn(descontoPromoLabel, 0);
                descontoPromoLabel.SetBinding(Label.TextProperty, new Binding("DescontoPromo", stringFormat: "Desconto Promoção: {0}%"));
                gridCollection.Children.Add(descontoPromoLabel);

                var unitarioPromoLabel = new Label
                {
                    HorizontalTextAlignment = TextAlignment.End,
                    FontSize = smallSize
                };
                Grid.SetRow(unitarioPromoLabel, 3);
                Grid.SetColumn(unitarioPromoLabel, 1);
                // The C format specifier renders the value as currency.
                unitarioPromoLabel.SetBinding(Label.TextProperty, new Binding("UnitarioPromo", stringFormat: "UN Promoção: {0:C}"));
                gridCollection.Children.Add(unitarioPromoLabel);

                var unitarioLabel = new Label { FontSize = smallSize };
                Grid.SetRow(unitarioLabel, 4);
                Grid.SetColumn(unitarioLabel, 0);
                unitarioLabel.SetBinding(Label.TextProperty, new Binding("ValorUnitario", stringFormat: "UN: {0:C}"));
                gridCollection.Children.Add(unitarioLabel);

                var totalLabel = new Label
                {
                    FontSize = smallSize,
                    HorizontalOptions = LayoutOptions.End
                };
                Grid.SetRow(totalLabel, 4);
                Grid.SetColumn(totalLabel, 1);
                totalLabel.SetBinding(Label.TextProperty, new Binding("ValorLiquido", stringFormat: "Total: {0:C}"));
                gridCollection.Children.Add(totalLabel);

                // The cast throws if the resource is missing or is not a Color.
                var promocaoLabel = new Label
                {
                    FontSize = smallSize,
                    HorizontalOptions = LayoutOptions.End,
                    TextColor = (Color)FindResource("AcceptColor"),
                    Text = "Desconto Promocional"
                };
                Grid.SetRow(promocaoLabel, 5);
                Grid.SetColumnSpan(promocaoLabel, 2);
                // The text is fixed; only visibility is bound, decided by the converter from
                // IdPromocao with the parameter "0".
                promocaoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IdPromocao",
                    converter: (IValueConverter)FindResource("isGreaterThanConverter"),
                    converterParameter: "0"));
                gridCollection.Children.Add(promocaoLabel);

                return gridCollection;
            }

            /// <summary>
            /// Page resources win over application resources that share the same key.
            /// </summary>
            private object FindResource(string key)
            {
                if (page.Resources != null && page.Resources.TryGetValue(key, out var value))
                {
                    return value;
                }
                // Falls back to the application dictionary, whose indexer throws when the key
                // exists in neither place.
                return Application.Current.Resources[key];
            }
        }
    }
}
