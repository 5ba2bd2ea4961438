using VelmeLia.Renders;
using VelmeLia.ViewModels;
using System;
using Xamarin.CommunityToolkit.Behaviors;
using Xamarin.CommunityToolkit.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace VelmeLia.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EscolheClientePage : CustomContentPage
	{		
		private Grid Context;

		public EscolheClientePage ()
		{
			InitializeComponent ();
		}

		/// <summary>
		/// Builds the page in code, and every binding resolves against the page's BindingContext.
		/// </summary>
		private void InitializeComponent()
		{
			var filtro = new ToolbarItem { Text = "Filtro" };
			filtro.SetBinding(MenuItem.CommandProperty, nameof(EscolheClientePageViewModel.FiltroCommand));
			ToolbarItems.Add(filtro);

			var pesquisa = new SearchBar { Placeholder = "Pesquisar" };
			pesquisa.SetBinding(SearchBar.SearchCommandParameterProperty, ".");
			pesquisa.SetBinding(SearchBar.SearchCommandProperty, nameof(EscolheClientePageViewModel.PesquisarCommand));
			pesquisa.SetBinding(SearchBar.TextProperty, nameof(EscolheClientePageViewModel.Pesquisar), BindingMode.TwoWay);

			var cidade = new Entry { Placeholder = "Cidade" };
			cidade.SetBinding(Entry.TextProperty, nameof(EscolheClientePageViewModel.NomeCidade), BindingMode.TwoWay);

			var cidadeToque = new TapGestureRecognizer();
			cidadeToque.SetBinding(TapGestureRecognizer.CommandProperty, nameof(EscolheClientePageViewModel.ListaCidadesCommand));
			var cidadeLayout = new StackLayout { Children = { cidade } };
			cidadeLayout.GestureRecognizers.Add(cidadeToque);

			var cidadeBotao = new Button { Text = "Cidades" };
			cidadeBotao.SetBinding(Button.CommandProperty, nameof(EscolheClientePageViewModel.ListaCidadesCommand));

			var ordemCodigo = CriaOrdenacao("Código", nameof(EscolheClientePageViewModel.FiltroCodigoSelect));
			var ordemRazao = CriaOrdenacao("Razão social", nameof(EscolheClientePageViewModel.FiltroRazaoSelect));
			var ordemFantasia = CriaOrdenacao("Fantasia", nameof(EscolheClientePageViewModel.FiltroFantasiaSelect));

			var filtros = new Expander
			{
				Header = new Label { Text = "Filtros" },
				Content = new StackLayout
				{
					Children = { cidadeLayout, cidadeBotao, ordemCodigo, ordemRazao, ordemFantasia }
				}
			};
			filtros.SetBinding(Expander.IsExpandedProperty, nameof(EscolheClientePageViewModel.FiltroOpen), BindingMode.TwoWay);

			var lista = new CollectionView { SelectionMode = SelectionMode.Single };
			lista.SetBinding(ItemsView.ItemsSourceProperty, nameof(EscolheClientePageViewModel.Lista), BindingMode.TwoWay);
			lista.SetBinding(SelectableItemsView.SelectedItemProperty, nameof(EscolheClientePageViewModel.ClienteSelecionado), BindingMode.TwoWay);
			lista.SetBinding(SelectableItemsView.SelectionChangedCommandProperty, nameof(EscolheClientePageViewModel.EscolheClienteCommand), BindingMode.TwoWay);

			Context = new Grid
			{
				RowDefinitions =
				{
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Auto },
					new RowDefinition { Height = GridLength.Star }
				}
			};
			Context.Children.Add(pesquisa, 0, 0);
			Context.Children.Add(filtros, 0, 1);
			Context.Children.Add(lista, 0, 2);

			var atualizar = new RefreshView { Content = Context };
			atualizar.SetBinding(RefreshView.CommandProperty, nameof(EscolheClientePageViewModel.OnLoadCommand));
			atualizar.SetBinding(RefreshView.IsRefreshingProperty, nameof(EscolheClientePageViewModel.IsLoading), BindingMode.TwoWay);

			Content = atualizar;
		}

		/// <summary>
		/// Builds one sort option. All three share GroupName "Ordenacao", so checking one unchecks
		/// the others, and each change fires TrocarOrdenacaoCommand for both the checked and the
		/// unchecked button.
		/// </summary>
		private RadioButton CriaOrdenacao(string texto, string propriedade)
		{
			var opcao = new RadioButton { Content = texto, GroupName = "Ordenacao" };
			var troca = new EventToCommandBehavior { EventName = nameof(RadioButton.CheckedChanged) };
			troca.SetBinding(EventToCommandBehavior.CommandProperty, nameof(EscolheClientePageViewModel.TrocarOrdenacaoCommand));
			opcao.Behaviors.Add(troca);
			opcao.SetBinding(RadioButton.IsCheckedProperty, propriedade, BindingMode.TwoWay);
			return opcao;
		}
	}
}
