using Acr.UserDialogs;
using Syncfusion.SfDataGrid.XForms;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdicionarProdutoPage : ContentPage
    {
        public AdicionarProdutoPage()
        {
            InitializeComponent();

            dataGrid.GridStyle = new CustomDataGridStyle();
            dataGrid.AllowEditing = true;
            dataGrid.ColumnSizer = ColumnSizer.Auto;

            dataGrid.SelectionChanged += OnSelectionaCellulaParaEdicao;

            dataGrid.QueryRowHeight += DataGrid_QueryRowHeight;
            dataGrid.CellRenderers.Add("Double", new DoubleRender());

            this.SizeChanged += OnPageSizeChanged;
        }

        private void DataGrid_QueryRowHeight(object sender, QueryRowHeightEventArgs e)
        {
            // Fixed row height, marked handled so the grid does not size rows from their content.
            e.Height = 80;
            e.Handled = true;
        }

        private async void dataGrid_CurrentCellEndEdit(object sender, CurrentCellEndEditEventArgs e)
        {
            if (e.OldValue == null && e.NewValue == null)
                return;

            // Skips when the text is unchanged, so re-confirming a cell with the same value never
            // re-prices the item. A null old value with a non-null new value still falls through.
            if (e.OldValue != null && e.OldValue.ToString() == e.NewValue?.ToString())
                return;

            // Grid columns are offset by one from the TipoColula ordinals; a column with no
            // matching member ends the handler.
            TipoColula? col = EnumExtension.Of<TipoColula>(e.RowColumnIndex.ColumnIndex - 1);
            if (col == null)
                return;

            var produto = (dataGrid.View.CurrentItem as Core.Models.ProdutosPedido)?.Produto;
            int codigoProduto = produto?.Codigo ?? 0;
            decimal quantidade = Convert.ToDecimal(e.NewValue ?? 0);
            decimal precoTabela = Convert.ToDecimal((dataGrid.View.CurrentItem as Core.Models.ProdutosPedido)?.Preco?.PrecoVenda ?? 0);
            double saldo = produto?.Saldo ?? 0;

            if (col == TipoColula.ValorUnitario || col == TipoColula.Quantidade)
            {
                // A zero or negative stock balance disables the check, so products with no tracked
                // stock accept any quantity.
                if (quantidade > (decimal)saldo && saldo > 0)
                {
                    // Returning here leaves the price and title untouched for the rejected
                    // quantity.
                    await UserDialogs.Instance.AlertAsync($"A quantidade informada para o produto: { produto.Codigo }, é maior do que o Saldo em estoque.");
                    return;
                }


                // Pricing runs off the UI thread without being awaited; the title update must be
                // marshalled back to the main thread because it touches a view.
                _ = Task.Run(async () => {
                    await Common.viewModel.setPreco(codigoProduto, quantidade, precoTabela).ConfigureAwait(false);
                    MainThread.BeginInvokeOnMainThread(() => pageTitle.Title = Common.viewModel.TituloProdutosPedido);
                });
            }
        }

        private void OnPageSizeChanged(object sender, EventArgs e)
        {
            // Landscape gives the grid a smaller share of the height than portrait, 5 against 10
            // stars, leaving relatively more room for the other rows.
            if (Width > Height)
            {
                row0.Height = new GridLength(0.7, GridUnitType.Star);
                row1.Height = new GridLength(5, GridUnitType.Star);
                row2.Height = new GridLength(1, GridUnitType.Star);
                row3.Height = new GridLength(1, GridUnitType.Star);
            }
            else
            {
                row0.Height = new GridLength(0.7, GridUnitType.Star);
                row1.Height = new GridLength(10, GridUnitType.Star);
                row2.Height = new GridLength(0.8, GridUnitType.Star);
                row3.Height = new GridLength(1.5, GridUnitType.Star);
            }
        }

        private void OnSelectionaCellulaParaEdicao(object sender, SelectionChangedEventArgs e)
        {
            if (e == null || e.SelectedItem == null)
                return;

            // Selecting a row opens it for editing straight away, so the rep can type without a
            // second tap.
            dataGrid.View.BeginEdit();

            if (e.OldIndex >= 0)
                dataGrid.View.EndEdit();
        }

        private async void dataGridSitu_SelectionChanging(object sender, DataGrid.SelectionChangingEventArgs e)
        {
            // A hidden grid must not change its selection, so the change is cancelled before any
            // confirmation is shown.
            if (dataGrid.IsVisible == false)
                e.Cancel = true;
            else
            {
                bool confirmed = await viewModel.ConfirmaSelecaoProdutos();
                if (confirmed)
                {
                    InicializaPesquisaDataGrid();
                    pageTitle.Title = Common.viewModel.TituloProdutosPedido;
                }
                else
                    e.Cancel = true;
            }
        }

        private void ImageButton_Clicked(object sender, EventArgs e)
        {
            txtPesquisaProdutos.Text = string.Empty;
        }
    }
}
