/*
 * Builds the order screen in code: a fixed total bar, scrolling bound details, and a share button
 * overlapping the bar.
 */
using Prism.Mvvm;
using VelmeLia.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelmeLia.Views
{
	public partial class VisualizarPedidoPage : ContentPage
	{
		private StackLayout divider;
		private StackLayout Context;

		/// <summary>
		/// Also registers divider and Context in the page's name scope so name lookups find them.
		/// </summary>
		private void InitializeComponent()
		{
			Resources = new ResourceDictionary
			{
				{ "itensValorTipoConverter", new ItensValorTipoConverter() },
				{ "isNotNullOrEmptyConverter", new IsNotNullOrEmptyConverter() },
				{ "isNullOrEmptyConverter", new IsNullOrEmptyConverter() },
				{ "isGreaterThanConverter", new IsGreaterThanConverter() }
			};
			Title = "Pedido";
			ViewModelLocator.SetAutowireViewModel(this, true);

			double largeSize = Device.GetNamedSize(NamedSize.Large, typeof(Label));
			double mediumSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
			double smallSize = Device.GetNamedSize(NamedSize.Small, typeof(Label));

			Frame CreateInfoFrame(string title, string path, string stringFormat = null)
			{
				var titleLabel = new Label { FontSize = mediumSize, Text = title };
				var valueLabel = new Label { FontSize = smallSize };
				valueLabel.SetBinding(Label.TextProperty, path, stringFormat: stringFormat);
				var content = new StackLayout();
				content.Children.Add(titleLabel);
				content.Children.Add(valueLabel);
				return new Frame { Content = content };
			}

			var relativeLayout = new RelativeLayout();

			divider = new StackLayout
			{
				Padding = new Thickness(15, 15, 15, 0),
				BackgroundColor = new Color(0.20392157137393951, 0.2862745225429535, 0.3686274588108063, 1.0),
				HeightRequest = 80,
				Orientation = StackOrientation.Horizontal,
				StyleId = "divider"
			};
			var totalLabel = new Label
			{
				FontSize = largeSize,
				HorizontalOptions = LayoutOptions.StartAndExpand,
				TextColor = Color.White
			};
			totalLabel.SetBinding(Label.TextProperty, "Total", stringFormat: "Total: {0:C}");
			divider.Children.Add(totalLabel);
			relativeLayout.Children.Add(divider,
				widthConstraint: Constraint.RelativeToParent(parent => parent.Width));

			Context = new StackLayout
			{
				Padding = new Thickness(15),
				StyleId = "Context"
			};

			var nameScope = NameScope.GetNameScope(this) ?? new NameScope();
			NameScope.SetNameScope(this, nameScope);
			nameScope.RegisterName("divider", divider);
			nameScope.RegisterName("Context", Context);

			Context.SetBinding(BindableObject.BindingContextProperty, ".");

			Context.Children.Add(CreateInfoFrame("Pedido sistema", "PedidoSistema"));
			Context.Children.Add(CreateInfoFrame("Cliente", "Cliente"));
			Context.Children.Add(CreateInfoFrame("Condição de Pagamento", "CondicaoPagamento"));

			var estabelecimentoFrame = CreateInfoFrame("Estabelecimento", "Estabelecimento");
			estabelecimentoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTortaro");
			Context.Children.Add(estabelecimentoFrame);

			var formaPagamentoFrame = CreateInfoFrame("Forma de Pagamento", "FormaPagamento");
			formaPagamentoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTortaro");
			Context.Children.Add(formaPagamentoFrame);

			var opcaoFrame = CreateInfoFrame("Opção", "Opcao");
			opcaoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTortaro");
			Context.Children.Add(opcaoFrame);

			var tipoOrcamentoFrame = CreateInfoFrame("Tipo de Orçamento", "TipoOrcamento");
			tipoOrcamentoFrame.SetBinding(VisualElement.IsVisibleProperty, "IsTortaro");
			Context.Children.Add(tipoOrcamentoFrame);

			Context.Children.Add(CreateInfoFrame("Data de entrega", "DataEntrega", "{0:dd/MM/yyyy}"));
			Context.Children.Add(CreateInfoFrame("Data do faturamento", "DataFaturamento", "{0:dd/MM/yyyy}"));

			var descAcrescFrame = CreateInfoFrame("Desconto/Acrescimo", "DescAcresc", "{0:C}");
			descAcrescFrame.SetBinding(VisualElement.IsVisibleProperty, "IsDescontoGeral");
			Context.Children.Add(descAcrescFrame);

			Context.Children.Add(CreateInfoFrame("Nota fiscal gerada?", "IsNfeGeradaMensagem"));

			Context.Children.Add(new Label { FontSize = mediumSize, Text = "Observação" });
			var observacaoLabel = new Label
			{
				HeightRequest = 80,
				HorizontalOptions = LayoutOptions.FillAndExpand
			};
			observacaoLabel.SetBinding(Label.TextProperty, "Observacao");
			Context.Children.Add(observacaoLabel);

			var opcoesLayout = new StackLayout();
			opcoesLayout.Children.Add(new Label { FontSize = mediumSize, Text = "Mais opções" });

			var nfeButton = new Button { Style = (Style)Application.Current.Resources["Btn"] };
			nfeButton.SetBinding(Button.TextProperty, "TextNfeButton");
			nfeButton.SetBinding(Button.CommandProperty, "ImprimirNfeCoommand");
			nfeButton.SetBinding(VisualElement.IsVisibleProperty, "IsGeraNfe");
			opcoesLayout.Children.Add(nfeButton);

			var boletoButton = new Button
			{
				Style = (Style)Application.Current.Resources["Btn"],
				Text = "Imprimir Boleto"
			};
			boletoButton.SetBinding(Button.CommandProperty, "ImprimirBoletoCommand");
			boletoButton.SetBinding(VisualElement.IsVisibleProperty, "IsGeraBoleto");
			opcoesLayout.Children.Add(boletoButton);

			var opcoesFrame = new Frame
			{
				IsVisible = Device.RuntimePlatform == Device.Android,
				Content = opcoesLayout
			};
			Context.Children.Add(opcoesFrame);

			var itensLayout = new StackLayout();
			itensLayout.SetBinding(BindableLayout.ItemsSourceProperty, "Itens");

			var scrollView = new ScrollView();

			var itensTemplate = new DataTemplate();
			var itensTemplateLoader = new ItemTemplateLoader(this);
			((IDataTemplate)itensTemplate).LoadTemplate = itensTemplateLoader.LoadDataTemplate;
			BindableLayout.SetItemTemplate(itensLayout, itensTemplate);
			Context.Children.Add(itensLayout);

			scrollView.Content = Context;
			relativeLayout.Children.Add(scrollView,
				yConstraint: Constraint.RelativeToView(divider, (parent, view) => view.Height),
				widthConstraint: Constraint.RelativeToParent(parent => parent.Width),
				heightConstraint: Constraint.RelativeToParent(parent => parent.Height - 93));

			var shareButton = new Button
			{
				BackgroundColor = new Color(0.08627451211214066, 0.6274510025978088, 0.5215686559677124, 1.0),
				BorderColor = Color.White,
				BorderWidth = 3,
				CornerRadius = 30,
				HeightRequest = 60,
				HorizontalOptions = LayoutOptions.End,
				TextColor = Color.White,
				WidthRequest = 60
			};
			shareButton.SetBinding(Button.CommandProperty, "ShareCommand");

			var shareIcon = new FontImageSource
			{
				Glyph = "\uEFE5",
				Size = 28
			};
			shareIcon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IcoFont");
			shareButton.ImageSource = shareIcon;

			relativeLayout.Children.Add(shareButton,
				xConstraint: Constraint.RelativeToView(divider, (parent, view) => view.Width - 70),
				yConstraint: Constraint.RelativeToView(divider, (parent, view) => view.Height - 30));

			Content = relativeLayout;
		}
	}
}
