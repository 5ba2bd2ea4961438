/*
 * Shows the active FiltroConsulta as a row of colored chips above the query results. When the
 * binding context is set, the page gives the view model a ChipsUpdate command. The view model can
 * then pass it a filter, and CriarChips rebuilds the chips container from that filter's set
 * fields. Chips always appear in a fixed order: Faturamento dates, general dates, Cidade, Cliente,
 * Sincronizados, then SomenteBonificados.
 */
using VelmeLia.Core.Models;
using VelmeLia.Renders;
using VelmeLia.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ConsultasPedidoPage : Xamarin.Forms.ContentPage
    {
        public ConsultasPedidoPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Rebuilds the whole chip row from the filter. Each active criterion adds one chip, or two
        /// for a date range.
        /// </summary>
        void CriarChips(FiltroConsulta filtro)
        {
            // Clearing first makes repeated calls replace the chips instead of piling duplicates
            // onto the previous filter's chips.
            chips.Children.Clear();

            // The two date ranges are checked on their own flags. If both are set, four date chips
            // appear, with the Faturamento pair first. Both pairs use blue for the start date and
            // orange for the end date.
            if (filtro.IsUseDateFilterFaturamento)
            {
                var dataInicioChip = new MaterialChipView
                {
                    Text = filtro.DataInicialFaturamento.ToString("dd/MM/yyyy"),
                    ChipBackgroundColor = Color.FromHex("#2980b9"),
                    TextColor = Color.White
                };

                var dataFinalChip = new MaterialChipView
                {
                    Text = filtro.DataFinalFaturamento.ToString("dd/MM/yyyy"),
                    ChipBackgroundColor = Color.FromHex("#e67e22"),
                    TextColor = Color.White,
                };

                chips.Children.Add(dataInicioChip);
                chips.Children.Add(dataFinalChip);
            }

            if (filtro.IsUseDateFilter)
            {
                var dataInicioChip = new MaterialChipView
                {
                    Text = filtro.DataInicial.ToString("dd/MM/yyyy"),
                    ChipBackgroundColor = Color.FromHex("#2980b9"),
                    TextColor = Color.White
                };

                var dataFinalChip = new MaterialChipView
                {
                    Text = filtro.DataFinal.ToString("dd/MM/yyyy"),
                    ChipBackgroundColor = Color.FromHex("#e67e22"),
                    TextColor = Color.White,
                };

                chips.Children.Add(dataInicioChip);
                chips.Children.Add(dataFinalChip);
            }

            if (!string.IsNullOrEmpty(filtro.Cidade))
            {
                var chip = new MaterialChipView
                {
                    Text = filtro.Cidade,
                    ChipBackgroundColor = Color.FromHex("#27ae60"),
                    TextColor = Color.White,
                };
                chips.Children.Add(chip);
            }

            // The label falls back to Nome when Fantasia is null or empty. For example, Fantasia
            // "" and Nome "Loja" gives the label "Loja".
            if (filtro.Cliente != null)
            {
                var chip = new MaterialChipView
                {
                    Text = string.IsNullOrEmpty(filtro.Cliente?.Fantasia) ? filtro.Cliente?.Nome : filtro.Cliente?.Fantasia,
                    ChipBackgroundColor = Color.FromHex("#c0392b"),
                    TextColor = Color.White
                };
                chips.Children.Add(chip);
            }

            if (filtro.SomenteAtualizados)
            {
                var chip = new MaterialChipView
                {
                    Text = "Sincronizados",
                    ChipBackgroundColor = Color.FromHex("#16a085"),
                    TextColor = Color.White
                };
                chips.Children.Add(chip);
            }

            // SomenteBonificados is a string, so its own text becomes the chip label rather than a
            // fixed caption.
            if (!string.IsNullOrEmpty(filtro.SomenteBonificados))
            {
                var chip = new MaterialChipView
                {
                    Text = filtro.SomenteBonificados,
                    ChipBackgroundColor = Color.FromHex("#e67e22"),
                    TextColor = Color.White
                };
                chips.Children.Add(chip);
            }
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // The cast comes before the null check. A null context casts to null and is skipped
            // below, but a context of any other type throws InvalidCastException.
            var bindongContext = (ConsultasPedidoPageViewModel)this.BindingContext;
            // Installing the command here means CriarChips only runs once the view model has a
            // context to call it from.
            if (BindingContext != null)
                bindongContext.ChipsUpdate = new Command<FiltroConsulta>(filtro => CriarChips(filtro));
        }
    }
}
