/*
 * Builds a popup for editing one order item: it shows the product photo, the stock and box
 * quantity, and recent purchases. It also has a quantity selector, a price-table picker and a unit
 * price, plus discount and surcharge fields when the company does not apply them globally. The
 * constructor works on a clone of the item and hands it to an ItemService. Each input's change
 * handler writes into that service, and the service's recalculation callback refreshes the total
 * label in the footer. A caller calls GetItem and awaits its task, which Ok completes with the
 * service's ToItem result and Cancelar or the back button complete with null, guarded by _onClose
 * so it completes at most once.
 */
using VelmeLia.Controls;
using VelmeLia.Core;
using VelmeLia.Core.Exceptions;
using VelmeLia.Core.Helpers;
using VelmeLia.Core.Models;
using VelmeLia.Core.Services;
using VelmeLia.Database.Collections;
using static VelmeLia.Utils.FileManagerUtil;
using VelmeLia.Views;
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace VelmeLia.Dialogs
{
    public class PedidoItemOptions : PopupPage
    {
        /// <summary>
        /// The cloned item given to ItemService; the plus and minus buttons read its Quantidade as
        /// the base for each step.
        /// </summary>
        private Itens _item;
        private ItemService _itemService;
        private Label _totalLabel;
        /// <summary>
        /// Created by GetItem and null until then; every completion goes through ?., so closing
        /// before GetItem was called completes nothing.
        /// </summary>
        private TaskCompletionSource<Itens> _taskCompletionSource;
        private Entry _entryQtd;
        private Button _btnMinus;
        private Image _imageProduto;
        /// <summary>
        /// Always created, even when the unit price is not displayed, because the price-table
        /// handler writes the new unit price into it.
        /// </summary>
        private View _precoUnitarioEntry;
        private bool _selectConstruct = false;
        /// <summary>
        /// Set once the popup starts closing so Ok, Cancelar and the back button complete the task
        /// at most once; SetResult on an already completed task would throw.
        /// </summary>
        private bool _onClose = false;

        public PedidoItemOptions(Itens item, ProdutosPedido produtosPedido)
        {
            // Edits go to a copy, so the caller's item keeps its values when the popup is
            // cancelled, and edited values come back only through the task's result.
            item = (Itens)ObjectHelper.Clone(item);

            _item = item;
            _itemService = new ItemService(item);
            // Tapping outside does not close the popup, so it leaves only through Ok, Cancelar or
            // the back button, the paths that resolve the task.
            CloseWhenBackgroundIsClicked = false;

            Padding = 10;

            Frame mainFrame = new Frame() { Padding = 0 };
            StackLayout mainStackLayout = new StackLayout();
            StackLayout bottomStackLayout = new StackLayout
            {
                VerticalOptions = LayoutOptions.End,
                Padding = new Thickness(12, 8, 8, 8),
                Orientation = StackOrientation.Horizontal
            };
            mainFrame.CornerRadius = 10;
            ScrollView scrollView = new ScrollView();
            // Computed in every case but displayed only when the company enables stock display.
            var saldo = item.Produto.GetSaldo(AuthService.Empresa.IsSaldoGeral, AuthService.Empresa.Id);

            StackLayout mainLayout = new StackLayout
            {
                Spacing = 10,
                Padding = 15
            };
            mainLayout.Children.Add(AddImageProduto(item.Produto.Foto));
            mainLayout.Children.Add(LabelProductName(item.Produto.Descricao));

            if (AuthService.Empresa.ExibeEstoque)
                mainLayout.Children.Add(AddLabel($"Saldo: {saldo}"));

            mainLayout.Children.Add(AddLabel($"Quantidade CX: {item.Produto.QtdCaixa}"));
            mainLayout.Children.Add(AddLine());

            mainLayout.Children.Add(AddLabel("Quantidade:", new Thickness(0, 10, 0, 0)));

            // The purchases grid is added only when there is at least one past purchase; a null or
            // empty list adds nothing.
            if (produtosPedido.UltimasCompras != null && produtosPedido.UltimasCompras?.ToList().Count > 0)
            {
                mainLayout.Children.Add(CreateLastOrdersGrid(produtosPedido.UltimasCompras?.ToList()));
            }

            mainLayout.Children.Add(AddSeletorQtd(item.Quantidade));

            mainLayout.Children.Add(AddLabel("Tabela de Preço"));
            // The picker's initial SelectedIndex is set before its handler is attached, so no
            // handler runs here; that matters because _precoUnitarioEntry, which the handler
            // writes to, is assigned only below.
            mainLayout.Children.Add(AddTabelaPreco(item.TabelaEscolhida));

            _precoUnitarioEntry = AddPrecoUnitario(_itemService.PrecoUnitario);

            if (AuthService.Empresa.ExibePrecoUnidade)
            {
                mainLayout.Children.Add(AddLabel("Preço Unitário", new Thickness(0, 10, 0, 0)));
                mainLayout.Children.Add(_precoUnitarioEntry);
            }

            // Per-item discount and surcharge rows appear only when the company does not apply
            // them globally.
            if (!AuthService.Empresa.IsAcreDescGeral)
            {
                mainLayout.Children.Add(AddLabel("Desconto", new Thickness(0, 10, 0, 0)));
                mainLayout.Children.Add(AddDescAcrec(
                    _itemService.TipoDesc,
                    _itemService.Desconto,
                    Select_SelectedDescIndexChanged,
                    Entry_TextChangedDesc));
                mainLayout.Children.Add(AddLabel("Acréscimo ", new Thickness(0, 10, 0, 0)));
                mainLayout.Children.Add(AddDescAcrec(
                    _itemService.TipoAcresc,
                    _itemService.Acrescimo,
                    Select_SelectedAcrescIndexChanged,
                    Entry_TextChangedAcres));
            }
            mainLayout.Children.Add(CloseButton());
            // AddTotal returns a View, so it is cast back to Label for the recalculation callback
            // to set its Text.
            View itemTotal = AddTotal();
            _totalLabel = (Label)itemTotal;

            bottomStackLayout.Children.Add(AddIconMoney());
            bottomStackLayout.Children.Add(_totalLabel);
            bottomStackLayout.Children.Add(AddButton());

            mainStackLayout.Children.Add(scrollView);
            mainStackLayout.Children.Add(AddLine());
            mainStackLayout.Children.Add(bottomStackLayout);

            scrollView.Content = mainLayout;
            mainFrame.Content = mainStackLayout;
            Content = mainFrame;
            scrollView.ScrollToAsync(0, 0, true);

            // From here on, every recalculation the service reports rewrites the footer total as
            // currency.
            _itemService.OnRecalcular(() =>
            {
                _totalLabel.Text = _itemService.Total.ToString("C");
            });
        }

        /// <summary>
        /// Lays out a two-column grid with a 20-unit header row and one 20-unit row per purchase,
        /// quantity on the left and date on the right; three purchases give four rows, the header
        /// at row 0 and purchases at rows 1 to 3.
        /// </summary>
        private View CreateLastOrdersGrid(System.Collections.Generic.IList<ProductsBuyed> products)
        {
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical
            };

            Label title = new Label
            {
                FontSize = 15,
                FontAttributes = FontAttributes.Bold,
                TextColor = Color.Black,
                Text = "Ultimas Vendas"
            };
            Frame frame = new Frame
            {
                CornerRadius = 10,
                Padding = 10,
                BorderColor = Color.LightGray
            };

            Grid gridContainer = new Grid();
            var rows = new RowDefinitionCollection();
            rows.Add(new RowDefinition
            {
                Height = new GridLength(20, GridUnitType.Absolute)
            });
            var columns = new ColumnDefinitionCollection();
            columns.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });
            columns.Add(new ColumnDefinition
            {
                Width = GridLength.Star
            });
            // The loop below keeps adding rows to this same collection object after it is
            // assigned, which is how the grid grows with the list.
            gridContainer.RowDefinitions = rows;
            gridContainer.ColumnDefinitions = columns;
            Label labelQuantity = new Label
            {
                Text = $"Quantidade"
            };
            Label labelData = new Label
            {
                Text = $"Comprado em"
            };
            Grid.SetRow(labelQuantity, 0);
            Grid.SetColumn(labelQuantity, 0);
            gridContainer.Children.Add(labelQuantity);
            Grid.SetRow(labelData, 0);
            Grid.SetColumn(labelData, 1);
            gridContainer.Children.Add(labelData);

            for (int i = 0; i < products.Count; i++)
            {
                rows.Add(new RowDefinition
                {
                    Height = new GridLength(20, GridUnitType.Absolute)
                });

                Label label = new Label
                {
                    Text = $"{products[i].Quantity}"
                };
                // ToShortDateString formats the purchase date in the current culture.
                Label labelDataCompra = new Label
                {
                    Text = $"{products[i].Date.ToShortDateString()}"
                };
                Grid.SetRow(label, i + 1);
                Grid.SetColumn(label, 0);
                gridContainer.Children.Add(label);

                Grid.SetRow(labelDataCompra, i + 1);
                Grid.SetColumn(labelDataCompra, 1);
                gridContainer.Children.Add(labelDataCompra);
            }

            frame.Content = gridContainer;
            stackLayout.Children.Add(title);
            stackLayout.Children.Add(frame);

            return stackLayout;
        }

        /// <summary>
        /// Returning true marks the press as handled, so the first press only resolves the waiting
        /// caller with null; with _onClose then set, a later press returns false and is left to the
        /// default handling.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            if (!_onClose)
            {
                _onClose = true;
                _taskCompletionSource?.SetResult(null);
                return true;
            }

            return false;
        }

        /// <summary>
        /// The picker index is cast straight to TipoValor, so index 0 ("%") and 1 ("R$") must
        /// follow the enum's order; AddDescAcrec casts the other way for the initial selection.
        /// </summary>
        private void Select_SelectedAcrescIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = ((Picker)sender).SelectedIndex;
            _itemService.TipoAcresc = (TipoValor)selectedIndex;
        }

        private void Select_SelectedDescIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = ((Picker)sender).SelectedIndex;
            _itemService.TipoDesc = (TipoValor)selectedIndex;
        }

        /// <summary>
        /// Takes the control's parsed Value rather than e.NewTextValue, so the discount follows
        /// NumberEntry's own parsing.
        /// </summary>
        private void Entry_TextChangedDesc(object sender, TextChangedEventArgs e)
        {
            NumberEntry ne = (NumberEntry)sender;
            _itemService.Desconto = ne.Value;
        }

        private void Entry_TextChangedAcres(object sender, TextChangedEventArgs e)
        {
            NumberEntry ne = (NumberEntry)sender;
            _itemService.Acrescimo = ne.Value;
        }

        /// <summary>
        /// Builds the picker-plus-entry row used for both discount and surcharge; the caller
        /// supplies the handlers, so the same layout feeds either TipoDesc and Desconto or
        /// TipoAcresc and Acrescimo. The handlers passed in the constructor read only
        /// SelectedIndex, not the prices stored as the dictionary's values.
        /// </summary>
        public View AddDescAcrec(
            TipoValor operation,
            double initValue,
            EventHandler eventIndexChanged,
            EventHandler<TextChangedEventArgs> eventValueChange)
        {
            StackLayout layout = new StackLayout
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                Orientation = StackOrientation.Horizontal,
                Spacing = 10
            };

            Picker picker = new Picker
            {
                WidthRequest = 50,
                FontAttributes = FontAttributes.Bold,
                ItemsSource = new System.Collections.Generic.Dictionary<string, double>()
                {
                    { "%", _itemService.Preco.PrecoVenda },
                    { "R$", _itemService.Preco.TabelaA },
                }.ToList(),
                ItemDisplayBinding = new Binding("Key"),
                SelectedIndex = (int)operation
            };
            // Attached after SelectedIndex is set, so building the row raises no index change into
            // the service; the entry handler below is likewise attached after its initial text.
            picker.SelectedIndexChanged += eventIndexChanged;

            NumberEntry entryValue = new NumberEntry
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                DecimalDigits = 2,
                EntryType = "F",
                Text = initValue.ToString("N2"),
            };
            entryValue.TextChanged += eventValueChange;

            layout.Children.Add(picker);
            layout.Children.Add(entryValue);

            return layout;
        }

        public View AddPrecoUnitario(double precoUnitario)
        {
            // The flag makes EntryPrecoUnitario_TextChanged ignore the next TextChanged it
            // receives and then clear itself. Text is assigned before the handler is attached, so
            // the ignored event is the first one raised after construction.
            _selectConstruct = true;
            // Currency with three decimals, the same "C3" form the price-table handler writes,
            // which EntryPrecoUnitario_TextChanged parses back with NumberStyles.Currency.
            NumberEntry entry = new NumberEntry
            {
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                Keyboard = Keyboard.Numeric,
                DecimalDigits = 3,
                Text = precoUnitario.ToString("C3")
            };

            entry.TextChanged += EntryPrecoUnitario_TextChanged;
            return entry;
        }

        private void EntryPrecoUnitario_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!_selectConstruct)
            {
                NumberEntry entryBox = (NumberEntry)sender;

                // The text parses as currency in the current culture. Text that does not parse
                // sets the unit price to 0 rather than keeping the old value.
                if (double.TryParse(e.NewTextValue, NumberStyles.Currency, CultureInfo.CurrentCulture, out var newValue))
                {
                    _itemService.PrecoUnitario = newValue;
                }
                else
                {
                    _itemService.PrecoUnitario = 0;
                }
            }

            _selectConstruct = false;
        }

        public View AddIconMoney()
        {
            Image icon = new Image
            {
                Source = new FontImageSource
                {
                    FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid",
                    Glyph = "\uf53d",
                    Color = Color.FromHex("#27ae60"),
                    Size = Device.GetNamedSize(NamedSize.Default, typeof(Label))
                }
            };
            return icon;
        }

        /// <summary>
        /// Shows the total as it is at build time; later values arrive only through the
        /// OnRecalcular callback set in the constructor.
        /// </summary>
        public View AddTotal()
        {
            Label label = new Label
            {
                VerticalTextAlignment = TextAlignment.Center,
                Text = _itemService.Total.ToString("C"),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontAttributes = FontAttributes.Bold
            };

            return label;
        }

        public View AddLine()
        {
            BoxView boxView = new BoxView
            {
                HorizontalOptions = LayoutOptions.FillAndExpand,
                HeightRequest = 1,
                BackgroundColor = Color.FromHex("#bdc3c7")
            };

            return boxView;
        }

        /// <summary>
        /// Maps the stored code to a picker row: null or empty to 0, "1" to 1, "2" to 2; any other
        /// value leaves the picker with no selection. The handler is attached before the index is
        /// set, so it runs for the initial selection.
        /// </summary>
        public View AddTabelaBonificacao(string initValue)
        {
            Picker pickerBonificacao = new Picker
            {
                ItemsSource = new System.Collections.Generic.Dictionary<string, string>()
                {
                    { "Sem Bonificacao", "" },
                    { "Bonificação do vendedor", "1" },
                    { "Bonificação da empresa", "2" }

                }.ToList(),
                ItemDisplayBinding = new Binding("Key")
            };
            pickerBonificacao.SelectedIndexChanged += Select_SelectedBonificacaoIndexChanged;

            if (string.IsNullOrEmpty(initValue))
            {
                pickerBonificacao.SelectedIndex = 0;
            }
            else if (initValue == "1")
            {
                pickerBonificacao.SelectedIndex = 1;
            }
            else if (initValue == "2")
            {
                pickerBonificacao.SelectedIndex = 2;
            }

            return pickerBonificacao;
        }

        /// <summary>
        /// Rows 0 to 3 are Venda and Tabela A, B and C, and the row index itself becomes TipoPreco.
        /// Each key holds the table name as well as the price, so two tables with equal prices
        /// still give distinct dictionary keys.
        /// </summary>
        public View AddTabelaPreco(int initValue)
        {
            Picker pickerCidades = new Picker
            {
                ItemsSource = new System.Collections.Generic.Dictionary<string, double>()
                {
                    { $"Venda - {_itemService.Preco.PrecoVenda.ToString("C")}", _itemService.Preco.PrecoVenda },
                    { $"Tabela A - {_itemService.Preco.TabelaA.ToString("C")}", _itemService.Preco.TabelaA },
                    { $"Tabela B - {_itemService.Preco.TabelaB.ToString("C")}", _itemService.Preco.TabelaB },
                    { $"Tabela C - {_itemService.Preco.TabelaC.ToString("C")}", _itemService.Preco.TabelaC }
                }.ToList(),
                ItemDisplayBinding = new Binding("Key"),
                SelectedIndex = initValue
            };
            pickerCidades.SelectedIndexChanged += Select_SelectedIndexChanged;

            return pickerCidades;
        }

        private void Select_SelectedBonificacaoIndexChanged(object sender, EventArgs e)
        {
            var item = (System.Collections.Generic.KeyValuePair<string, string>)((Picker)sender).SelectedItem;
        }

        private void Select_SelectedIndexChanged(object sender, EventArgs e)
        {
            int selectedIndex = ((Picker)sender).SelectedIndex;
            // After the table changes, the service's unit price is written into the entry as "C3"
            // text. That write raises EntryPrecoUnitario_TextChanged: the first one after
            // construction is skipped by _selectConstruct, and later ones parse the text back, so
            // 12.34567 becomes 12.346.
            _itemService.TipoPreco = selectedIndex;

            ((Entry)_precoUnitarioEntry).Text = _itemService.PrecoUnitario.ToString("C3");
        }

        public View LabelProductName(string productName)
        {
            Label labelProductName = new Label
            {
                Text = productName,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = new Thickness(10, 10)
            };

            return labelProductName;
        }

        public View AddButton()
        {
            Button button = new Button
            {
                ImageSource = new FontImageSource
                {
                    FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid",
                    Glyph = "\uf00c",
                    Color = Color.FromHex("#ecf0f1"),
                    Size = 20
                },
                HorizontalOptions = LayoutOptions.EndAndExpand,
                HeightRequest = 50,
                WidthRequest = 50,
                CornerRadius = 25,
                BackgroundColor = Color.FromHex("#16A085"),
            };
            button.Clicked += BtnOk_Clicked;

            return button;
        }

        public View CloseButton()
        {
            Button button = new Button()
            {
                HeightRequest = 50,
                CornerRadius = 25,
                HorizontalOptions = LayoutOptions.FillAndExpand,
                BackgroundColor = Color.FromHex("#c0392b"),
                TextColor = Color.White,
                Text = "Cancelar",
                Margin = new Thickness(0, 20, 0, 0),
            };
            button.Clicked += BtnClose_Clicked;
            return button;
        }

        private void BtnClose_Clicked(object sender, EventArgs e)
        {
            Cancelar();
        }

        private void BtnOk_Clicked(object sender, EventArgs e)
        {
            Ok();
        }

        /// <summary>
        /// Sets _onClose before validating, so a second tap while this runs is ignored. A
        /// ValidateException clears the flag and shows its message, leaving the popup open; on
        /// success the caller's task gets the edited item before the popup is popped.
        /// </summary>
        public async void Ok()
        {
            if (!_onClose)
            {
                try
                {
                    _onClose = true;
                    _itemService?.Validate();
                    _taskCompletionSource?.SetResult(_itemService?.ToItem());
                    await PopupNavigation.Instance.PopAsync();
                }
                catch (ValidateException ex)
                {
                    _onClose = false;
                    await DisplayAlert("Erro", ex.ErrorMessage, "Fechar");
                }
            }
        }

        /// <summary>
        /// Asks for confirmation first; only "Sim" completes the task with null and pops the popup,
        /// while "Não" leaves it open with _onClose false.
        /// </summary>
        public async void Cancelar()
        {
            if (!_onClose)
                if (await DisplayAlert("Aviso", "Tem certeza que deseja cancelar esse item?", "Sim", "Não"))
                {
                    _onClose = true;
                    _taskCompletionSource?.SetResult(null);
                    await PopupNavigation.Instance.PopAsync();
                }
                else
                {
                    _onClose = false;
                }
        }

        public View AddLabel(string label, Thickness margin = default)
        {
            Label output = new Label
            {
                Text = label,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                Margin = margin
            };

            return output;
        }

        public View AddSeletorQtd(double initValue)
        {
            StackLayout stackLayout = new StackLayout
            {
                Orientation = StackOrientation.Horizontal,
                HorizontalOptions = LayoutOptions.Center,
                Margin = new Thickness(0, 0, 0, 25)
            };

            Button buttonPlus = new Button
            {
                ImageSource = new FontImageSource
                {
                    FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid",
                    Glyph = "\uf067",
                    Color = Color.FromHex("#7f8c8d"),
                    Size = 25
                },
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                CornerRadius = 25,
                HeightRequest = 50,
                WidthRequest = 50,
                BorderColor = Color.FromHex("#95a5a6"),
                BorderWidth = 1,
                BackgroundColor = Color.Transparent
            };
            buttonPlus.Clicked += ButtonPlus_Clicked;

            Button buttonMinus = new Button
            {
                ImageSource = new FontImageSource
                {
                    FontFamily = "fa-solid-900.ttf#Font Awesome 5 Free Solid",
                    Glyph = "\uf068",
                    Color = Color.FromHex("#7f8c8d"),
                    Size = 25
                },
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                CornerRadius = 25,
                HeightRequest = 50,
                WidthRequest = 50,
                BorderColor = Color.FromHex("#95a5a6"),
                BorderWidth = 1,
                BackgroundColor = Color.Transparent
            };
            buttonMinus.Clicked += ButtonMinus_Clicked;
            // Stored before the entry gets its text, because setting that text runs
            // Entry_TextChanged, which enables or disables this button.
            _btnMinus = buttonMinus;

            Entry entry = new Entry
            {
                Placeholder = "Quantidade",
                WidthRequest = 100,
                Keyboard = Keyboard.Telephone,
                Margin = new Thickness(10, 0, 10, 0),
                FontSize = Device.GetNamedSize(NamedSize.Default, typeof(Label)),
                FontAttributes = FontAttributes.Bold,
                HorizontalTextAlignment = TextAlignment.Center
            };
            // Attached before the initial text is set, so the handler runs once during
            // construction and pushes the starting quantity into the service.
            entry.TextChanged += Entry_TextChanged;
            // A stored 0 becomes "1", so a new item starts at one unit; other values use the
            // current culture's format, such as "2,5" under a comma-decimal culture, matching the
            // parse in Entry_TextChanged.
            entry.Text = initValue == 0 ? "1" : initValue.ToString();
            _entryQtd = entry;

            stackLayout.Children.Add(buttonMinus);
            stackLayout.Children.Add(entry);
            stackLayout.Children.Add(buttonPlus);

            return stackLayout;
        }

        /// <summary>
        /// Parses with the current culture; zero or negative values still reach the service but
        /// disable the minus button. Unparseable text, such as an empty field, is replaced with
        /// "0", which raises this handler again: "0" parses, the minus button is disabled and
        /// Quantidade becomes 0.
        /// </summary>
        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (double.TryParse(e.NewTextValue, out double value))
            {
                if (value <= 0)
                {
                    _btnMinus.IsEnabled = false;
                }
                else
                {
                    _btnMinus.IsEnabled = true;
                }

                _itemService.Quantidade = value;
            }
            else
            {
                ((Entry)sender).Text = "0";
            }
        }

        private void ButtonMinus_Clicked(object sender, EventArgs e)
        {
            // Steps from _item.Quantidade, not from the entry text; the new value reaches the
            // service only when Entry_TextChanged parses it. With Quantidade 3 the text becomes
            // "2" and Quantidade is set to 2.
            double subValue = _item.Quantidade - 1;
            _entryQtd.Text = subValue.ToString();
        }

        private void ButtonPlus_Clicked(object sender, EventArgs e)
        {
            double sumValue = _item.Quantidade + 1;
            _entryQtd.Text = sumValue.ToString();
        }

        /// <summary>
        /// Uses the stored photo when the name is non-empty and the file exists, otherwise the
        /// embedded placeholder. The factory reads the file and wraps its bytes in a new
        /// MemoryStream on each call, so the file is read when the image loads, and the zoom page
        /// can open the same source again.
        /// </summary>
        public View AddImageProduto(string foto)
        {
            ImageSource source;

            if (!string.IsNullOrEmpty(foto) && FileManager.IsFileExist(foto))
            {
                source = ImageSource.FromStream(() =>
                {
                    return new MemoryStream(FileManager.GetFile(foto));
                });
            }
            else
            {
                source = ImageSource.FromResource("VelmeLia.Images.semImagem.jpg");
            }

            _imageProduto = new Image()
            {
                Source = source,
                HorizontalOptions = LayoutOptions.FillAndExpand,
            };

            var tap = new TapGestureRecognizer();
            tap.Tapped += Tap_Tapped;
            _imageProduto.GestureRecognizers.Add(tap);

            return _imageProduto;
        }

        private void Tap_Tapped(object sender, EventArgs e)
        {
            // Passes the same ImageSource to the zoom page; the push is not awaited.
            PopupNavigation.Instance.PushAsync(new ProdutoImageZoomPage(_imageProduto.Source));
        }

        /// <summary>
        /// Each call replaces the completion source, so only the task from the latest call is
        /// completed. It must be called before the popup closes, or the result is dropped by the ?.
        /// completions.
        /// </summary>
        public Task<Itens> GetItem()
        {
            _taskCompletionSource = new TaskCompletionSource<Itens>();

            return _taskCompletionSource.Task;
        }
    }
}
