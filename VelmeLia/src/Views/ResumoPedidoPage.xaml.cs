/*
 * Builds in code the card shown for each entry of the itens list declared in the page's XAML. The
 * constructor sets a DataTemplate on itens, and the template calls CreateItemTemplate whenever a
 * card is needed. Each card is a grid of labels bound to properties of its entry, shown as
 * quantity, discounts, surcharge, prices and total. GetResource supplies the style, converters and
 * color, looking in the page's resources before the application's.
 */
using Prism.Navigation;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ResumoPedidoPage : ContentPage
    {
        public ResumoPedidoPage()
        {
            // InitializeComponent must run first because it creates itens from the XAML; without
            // it, the next assignment would hit a null reference.
            InitializeComponent();
            // Each line of the order is drawn by the card CreateItemTemplate builds.
            itens.ItemTemplate = new DataTemplate(CreateItemTemplate);
        }

        /// <summary>
        /// Runs each time the template makes a card, so every card gets its own controls; the entry
        /// bound to the card becomes the binding context that each path below reads.
        /// </summary>
        private object CreateItemTemplate()
        {
            // Computed once per card and shared by every label, so all text in a card has the same
            // size.
            var smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

            var gridCollection = new Grid
            {
                StyleId = "gridCollection",
                Padding = new Thickness(5),
                ColumnSpacing = 8,
                RowSpacing = 5,
                Style = (Style)GetResource("collectionStyle")
            };
            // Two star columns split the width in half; the rows are fixed at 22 then 20 five
            // times, so with 5 spacings of 5 and padding of 5 top and bottom a card is
            // 22+100+25+10 = 157 units tall.
            gridCollection.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCollection.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });
            gridCollection.RowDefinitions.Add(new RowDefinition { Height = new GridLength(20) });

            // One converter serves both the discount and surcharge labels, which differ only by
            // converterParameter.
            var valorTipoConverter = (IValueConverter)GetResource("itensValorTipoConverter");

            var nomeLabel = new Label
            {
                FontAttributes = FontAttributes.Bold,
                FontSize = smallSize,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                LineBreakMode = LineBreakMode.TailTruncation,
                VerticalOptions = LayoutOptions.StartAndExpand
            };
            nomeLabel.SetBinding(Label.TextProperty, "ProdutoNomeCompleto");
            // Spans both columns of the 22-unit first row, and tail truncation keeps a long name
            // on one line.
            Grid.SetRow(nomeLabel, 0);
            Grid.SetColumnSpan(nomeLabel, 2);
            gridCollection.Children.Add(nomeLabel);

            var quantidadeLabel = new Label { FontSize = smallSize };
            quantidadeLabel.SetBinding(Label.TextProperty, new Binding("Quantidade", stringFormat: "Quantidade: {0}"));
            Grid.SetRow(quantidadeLabel, 1);
            Grid.SetColumn(quantidadeLabel, 0);
            gridCollection.Children.Add(quantidadeLabel);

            var descontoLabel = new Label { FontSize = smallSize };
            // Path "." hands the whole entry, not one property, to the converter with "desconto",
            // and the converter's result fills {0}.
            descontoLabel.SetBinding(Label.TextProperty, new Binding(".", converter: valorTipoConverter, converterParameter: "desconto", stringFormat: "Desconto: {0}"));
            Grid.SetRow(descontoLabel, 2);
            Grid.SetColumn(descontoLabel, 0);
            gridCollection.Children.Add(descontoLabel);

            var acrescimoLabel = new Label
            {
                FontSize = smallSize,
                HorizontalOptions = LayoutOptions.End
            };
            acrescimoLabel.SetBinding(Label.TextProperty, new Binding(".", converter: valorTipoConverter, converterParameter: "acrescimo", stringFormat: "Acréscimo: {0}"));
            // Shares row 2 with the discount label and takes the right-hand column.
            Grid.SetRow(acrescimoLabel, 2);
            Grid.SetColumn(acrescimoLabel, 1);
            gridCollection.Children.Add(acrescimoLabel);

            var descontoPromoLabel = new Label { FontSize = smallSize };
            descontoPromoLabel.SetBinding(Label.TextProperty, new Binding("DescontoPromo", stringFormat: "Desconto Promoção: {0}%"));
            Grid.SetRow(descontoPromoLabel, 3);
            Grid.SetColumn(descontoPromoLabel, 0);
            gridCollection.Children.Add(descontoPromoLabel);

            var unitarioPromoLabel = new Label
            {
                HorizontalTextAlignment = TextAlignment.End,
                FontSize = smallSize
            };
            // The C format renders the value as currency in the current culture.
            unitarioPromoLabel.SetBinding(Label.TextProperty, new Binding("UnitarioPromo", stringFormat: "UN Promoção: {0:C}"));
            Grid.SetRow(unitarioPromoLabel, 3);
            Grid.SetColumn(unitarioPromoLabel, 1);
            gridCollection.Children.Add(unitarioPromoLabel);

            var valorUnitarioLabel = new Label { FontSize = smallSize };
            valorUnitarioLabel.SetBinding(Label.TextProperty, new Binding("ValorUnitario", stringFormat: "UN: {0:C}"));
            Grid.SetRow(valorUnitarioLabel, 4);
            Grid.SetColumn(valorUnitarioLabel, 0);
            gridCollection.Children.Add(valorUnitarioLabel);

            var totalLabel = new Label
            {
                FontSize = smallSize,
                HorizontalOptions = LayoutOptions.End
            };
            totalLabel.SetBinding(Label.TextProperty, new Binding("ValorLiquido", stringFormat: "Total: {0:C}"));
            Grid.SetRow(totalLabel, 4);
            Grid.SetColumn(totalLabel, 1);
            gridCollection.Children.Add(totalLabel);

            var promocaoLabel = new Label
            {
                FontSize = smallSize,
                HorizontalOptions = LayoutOptions.End,
                TextColor = (Color)GetResource("AcceptColor"),
                Text = "Desconto Promocional"
            };
            // Only visibility is bound here: the converter receives IdPromocao and the parameter
            // "0", and its result shows or hides this label, whose text never changes.
            promocaoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IdPromocao", converter: (IValueConverter)GetResource("isGreaterThanConverter"), converterParameter: "0"));
            Grid.SetRow(promocaoLabel, 5);
            Grid.SetColumnSpan(promocaoLabel, 2);
            gridCollection.Children.Add(promocaoLabel);

            return gridCollection;
        }

        private object GetResource(string key)
        {
            // The null check guards a page without its own dictionary; a key found there wins over
            // the application's.
            if (Resources != null && Resources.TryGetValue(key, out var value))
                return value;
            // Unlike TryGetValue, this indexer throws KeyNotFoundException if the key is missing
            // at the application level too.
            return Application.Current.Resources[key];
        }
    }
}
