/*
 * Builds, in code, the visual tree for one product entry in AdicionarProdutoPage's list. The tree
 * is an outer ContentView padding a status-colored Frame, which wraps a white Frame holding a
 * two-column, nine-row Grid of labels and banners. Almost every element binds against the item's
 * BindingContext (Produto, Preco, PrecoUnitario, LastPrice, LastOrder and the IsProduto flags).
 * The stock label's visibility is the exception: it binds to a named element found through
 * FindReference. Converters are looked up on each call through FindStaticResource, and two small
 * factories keep the labels' font size and the banners' shape consistent.
 */
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelmeLia.Views {
    public partial class AdicionarProdutoPage: ContentPage {
        
        private sealed partial class ProdutoTemplate {
            
            /// <summary>
            /// Each call builds and returns a new tree, and nothing is cached between calls, so
            /// every item gets its own elements. Converter and name lookups depend on parentValues
            /// being filled before this runs. If it is null, only application resources are
            /// searched and FindReference yields null.
            /// </summary>
            internal object LoadDataTemplate() {
                // Normal has no setters, so leaving Selected restores the grid's own background.
                // Selected paints it light gray.
                VisualState normalState = new VisualState { Name = "Normal" };
                VisualState selectedState = new VisualState { Name = "Selected" };
                selectedState.Setters.Add(new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.FromHex("#E8E8E8") });
                VisualStateGroup commonStates = new VisualStateGroup { Name = "CommonStates" };
                commonStates.States.Add(normalState);
                commonStates.States.Add(selectedState);
                VisualStateGroupList stateGroups = new VisualStateGroupList();
                stateGroups.Add(commonStates);
                // A Style with no key is implicit. Added to the container's resources, it applies
                // to Grid elements inside the container, which is how the inner grid receives
                // these visual state groups without setting them directly.
                Style gridStyle = new Style(typeof(Grid));
                gridStyle.Setters.Add(new Setter { Property = VisualStateManager.VisualStateGroupsProperty, Value = stateGroups });

                ContentView container = new ContentView { Padding = new Thickness(5, 3, 5, 3) };
                container.Resources.Add(gridStyle);

                // The background comes from StatusColor. The 3 units of padding let that color
                // show as a thin border around the white inner frame.
                Frame statusFrame = new Frame { CornerRadius = 3F, Padding = new Thickness(3) };
                statusFrame.SetBinding(VisualElement.BackgroundColorProperty, new Binding("StatusColor"));

                Frame innerFrame = new Frame { Padding = new Thickness(1), BackgroundColor = Color.White };

                Grid grid = new Grid { Padding = new Thickness(10), ColumnSpacing = 3, RowSpacing = 3 };
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                grid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
                // Rows 0–3 and 5 have fixed heights for uniform text lines. Rows 4 and 6–8 are
                // Auto and size to their content; those rows hold the elements whose visibility is
                // bound.
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(24) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(26) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(22) });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
                grid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

                // The 'as' cast yields null if the key is not found or the resource is not an
                // IValueConverter. The bindings below then carry no converter.
                IValueConverter estoqueConverter = FindStaticResource("colorEstoqueNegatvoConverter") as IValueConverter;
                IValueConverter invertBoolConverter = FindStaticResource("invertBoolConverter") as IValueConverter;

                Label codigoLabel = CreateSmallLabel(true);
                Grid.SetRow(codigoLabel, 0);
                Grid.SetColumnSpan(codigoLabel, 2);
                codigoLabel.SetBinding(Label.TextProperty, new Binding("Produto.Id", stringFormat: "Código: {0}"));
                // Every data label's text color is bound to Produto.Saldo through the same
                // converter, so the whole card recolors together when the balance changes.
                codigoLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(codigoLabel);

                Label descricaoLabel = CreateSmallLabel(true);
                Grid.SetRow(descricaoLabel, 1);
                Grid.SetColumnSpan(descricaoLabel, 2);
                descricaoLabel.LineBreakMode = LineBreakMode.TailTruncation;
                descricaoLabel.SetBinding(Label.TextProperty, new Binding("Produto.Descricao"));
                descricaoLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(descricaoLabel);

                Label precoLabel = CreateSmallLabel(false);
                Grid.SetRow(precoLabel, 2);
                Grid.SetColumn(precoLabel, 0);
                // {0:C} formats with the current culture's currency. For example, 12.5 becomes R$
                // 12,50 under pt-BR.
                precoLabel.SetBinding(Label.TextProperty, new Binding("Preco.PrecoVenda", stringFormat: "{0:C}"));
                precoLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(precoLabel);

                Label estoqueLabel = CreateSmallLabel(false);
                Grid.SetRow(estoqueLabel, 2);
                Grid.SetColumn(estoqueLabel, 1);
                estoqueLabel.HorizontalTextAlignment = TextAlignment.End;
                // This visibility reads ExibirSaldo from the BindingContext of the element named
                // Context, not from the product item. It therefore acts as one switch shared by
                // all items rather than a per-item flag.
                estoqueLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("BindingContext.ExibirSaldo", source: FindReference("Context")));
                estoqueLabel.SetBinding(Label.TextProperty, new Binding("Produto.Saldo", stringFormat: "Estoque: {0}"));
                estoqueLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(estoqueLabel);

                Label qtdCaixaLabel = CreateSmallLabel(false);
                Grid.SetRow(qtdCaixaLabel, 3);
                Grid.SetColumn(qtdCaixaLabel, 0);
                qtdCaixaLabel.SetBinding(Label.TextProperty, new Binding("Produto.QtdCaixa", stringFormat: "Qtd caixa: {0}"));
                qtdCaixaLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(qtdCaixaLabel);

                Label precoUnitarioLabel = CreateSmallLabel(false);
                Grid.SetRow(precoUnitarioLabel, 3);
                Grid.SetColumn(precoUnitarioLabel, 1);
                precoUnitarioLabel.HorizontalTextAlignment = TextAlignment.End;
                precoUnitarioLabel.SetBinding(Label.TextProperty, new Binding("PrecoUnitario", BindingMode.OneWay, stringFormat: "Preço UN: {0:C}"));
                precoUnitarioLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(precoUnitarioLabel);

                Label ultimoPrecoLabel = CreateSmallLabel(false);
                Grid.SetRow(ultimoPrecoLabel, 4);
                Grid.SetColumn(ultimoPrecoLabel, 0);
                // Both last-purchase labels share row 4 and the IsProdutoComprado flag, so that
                // Auto row shows both of them or neither.
                ultimoPrecoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoComprado"));
                ultimoPrecoLabel.SetBinding(Label.TextProperty, new Binding("LastPrice", stringFormat: "Preço Ult Compra: {0:C}"));
                ultimoPrecoLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(ultimoPrecoLabel);

                Label ultimaCompraLabel = CreateSmallLabel(false);
                Grid.SetRow(ultimaCompraLabel, 4);
                Grid.SetColumn(ultimaCompraLabel, 1);
                ultimaCompraLabel.HorizontalTextAlignment = TextAlignment.End;
                ultimaCompraLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoComprado"));
                // The format gives a two-digit day, then a two-digit month, then a four-digit
                // year, separated by slashes.
                ultimaCompraLabel.SetBinding(Label.TextProperty, new Binding("LastOrder", stringFormat: "Ult Compra: {0:dd/MM/yyyy}"));
                ultimaCompraLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(ultimaCompraLabel);

                // Unlike the other labels, this one is created directly rather than through
                // CreateSmallLabel. It keeps the default font size and is not bold.
                Label codigoEanLabel = new Label();
                Grid.SetRow(codigoEanLabel, 5);
                Grid.SetColumnSpan(codigoEanLabel, 2);
                codigoEanLabel.SetBinding(Label.TextProperty, new Binding("Produto.CodigoEan", stringFormat: "Codigo de barras: {0}"));
                codigoEanLabel.SetBinding(Label.TextColorProperty, new Binding("Produto.Saldo", converter: estoqueConverter));
                grid.Children.Add(codigoEanLabel);

                // The text and orange color are fixed here; only the label's visibility is bound.
                Label adicionadoLabel = CreateSmallLabel(true);
                Grid.SetRow(adicionadoLabel, 6);
                Grid.SetColumnSpan(adicionadoLabel, 2);
                adicionadoLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoAdicionado"));
                adicionadoLabel.Text = "Produto já adicionado";
                adicionadoLabel.TextColor = Color.FromRgb(243, 156, 18);
                grid.Children.Add(adicionadoLabel);

                // The banner occupies row 7 across both columns, and its visibility follows the
                // same flag as the row-4 labels.
                Frame compradoFrame = CreateBannerFrame(7, Color.Green);
                compradoFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoComprado"));
                Label compradoLabel = CreateSmallLabel(true);
                compradoLabel.Text = "Produto já foi comprado por esse cliente";
                compradoLabel.TextColor = Color.White;
                compradoFrame.Content = compradoLabel;
                grid.Children.Add(compradoFrame);

                Frame vendidoMesFrame = CreateBannerFrame(8, Color.Blue);
                vendidoMesFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoVendidoMes"));
                Label vendidoMesLabel = CreateSmallLabel(true);
                vendidoMesLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoVendidoMes"));
                vendidoMesLabel.Text = "Produto já foi vendido nesse mês";
                vendidoMesLabel.TextColor = Color.White;
                vendidoMesFrame.Content = vendidoMesLabel;
                grid.Children.Add(vendidoMesFrame);

                // This banner and the blue one both sit in row 8. This one binds the same
                // IsProdutoVendidoMes flag through invertBoolConverter, so which banner shows
                // depends on that flag and that converter's output.
                Frame naoVendidoMesFrame = CreateBannerFrame(8, Color.Yellow);
                naoVendidoMesFrame.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsProdutoVendidoMes", converter: invertBoolConverter));
                Label naoVendidoMesLabel = CreateSmallLabel(true);
                naoVendidoMesLabel.Text = "Produto não vendido no mês";
                naoVendidoMesLabel.TextColor = Color.Black;
                naoVendidoMesFrame.Content = naoVendidoMesLabel;
                grid.Children.Add(naoVendidoMesFrame);

                // The nesting is assembled last: the grid goes inside the inner frame, the inner
                // frame inside the status frame, and the status frame inside the padded container
                // that is returned.
                innerFrame.Content = grid;
                statusFrame.Content = innerFrame;
                container.Content = statusFrame;
                return container;
            }

            /// <summary>
            /// The Small named size is resolved per platform on each call. Passing true adds the
            /// Bold attribute; otherwise the label keeps the default attributes.
            /// </summary>
            private static Label CreateSmallLabel(bool bold) {
                Label label = new Label {
                    FontSize = Device.GetNamedSize(NamedSize.Small, typeof(Label))
                };
                if (bold)
                    label.FontAttributes = FontAttributes.Bold;
                return label;
            }

            /// <summary>
            /// The frame spans both columns of the given row. Callers still bind its visibility and
            /// set its content.
            /// </summary>
            private static Frame CreateBannerFrame(int row, Color backgroundColor) {
                Frame frame = new Frame {
                    CornerRadius = 10F,
                    BackgroundColor = backgroundColor,
                    Padding = new Thickness(10, 3)
                };
                Grid.SetRow(frame, row);
                Grid.SetColumnSpan(frame, 2);
                return frame;
            }

            /// <summary>
            /// Returns the first match found in the resource dictionaries of the VisualElements in
            /// parentValues, in the order the collection yields them. If none matches, it checks
            /// Application.Current's resources. Entries that are not VisualElements are skipped,
            /// and the result is null when nothing matches or when neither source exists.
            /// </summary>
            private object FindStaticResource(string key) {
                if (parentValues != null) {
                    foreach (object parent in parentValues) {
                        if (parent is VisualElement element && element.Resources != null && element.Resources.TryGetValue(key, out object value))
                            return value;
                    }
                }
                if (Application.Current?.Resources != null && Application.Current.Resources.TryGetValue(key, out object appValue))
                    return appValue;
                return null;
            }

            /// <summary>
            /// Looks up the name in the name scope attached to each BindableObject in parentValues
            /// and returns the first non-null hit. Objects with no scope are skipped, and a null
            /// parentValues or no match gives null.
            /// </summary>
            private object FindReference(string name) {
                if (parentValues == null)
                    return null;
                foreach (object parent in parentValues) {
                    if (parent is BindableObject bindable) {
                        INameScope scope = NameScope.GetNameScope(bindable);
                        object found = scope?.FindByName(name);
                        if (found != null)
                            return found;
                    }
                }
                return null;
            }
        }
    }
}
