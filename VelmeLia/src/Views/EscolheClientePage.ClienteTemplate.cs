/*
 * Builds, in code, the card view for one client in a list, with every field bound to a property of
 * the item that becomes its BindingContext. The card nests a two-column Grid in a Frame in a
 * padded ContentView. Colours and icon settings come from FindResource, which checks the elements
 * in parentValues before the application resources. The two buttons use FindReference to bind
 * their commands to the element named "Context", not to the client, and pass the client as the
 * parameter.
 */
using System;
using System.Linq;
using VelmeLia.Database.Collections;
using VelmeLia.Renders;
using Xamarin.CommunityToolkit.Converters;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace VelmeLia.Views
{
	public partial class EscolheClientePage : CustomContentPage
	{
		private sealed partial class ClienteTemplate
		{
			/// <summary>
			/// Returns the outer ContentView. Each call builds a new element tree, so every list
			/// cell gets its own controls and bindings.
			/// </summary>
			internal object LoadDataTemplate()
			{
				var textColor = Color.FromRgb(48, 48, 48);

				// Rows 0 and 3 to 6 have fixed heights for single small text lines, row 9 is the
				// 1-unit separator and row 10 holds the buttons. Rows 1, 2, 7 and 8 are Auto, so
				// the name lines can wrap and the two conditional rows take their children's
				// height.
				var grid = new Grid
				{
					RowDefinitions =
					{
						new RowDefinition { Height = new GridLength(12) },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = new GridLength(18) },
						new RowDefinition { Height = new GridLength(18) },
						new RowDefinition { Height = new GridLength(18) },
						new RowDefinition { Height = new GridLength(18) },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = GridLength.Auto },
						new RowDefinition { Height = new GridLength(1) },
						new RowDefinition { Height = new GridLength(40) }
					},
					ColumnDefinitions =
					{
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) },
						new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) }
					}
				};

				var codigo = new Label
				{
					HorizontalOptions = LayoutOptions.Start,
					FontSize = 11,
					FontAttributes = FontAttributes.Bold,
					TextColor = textColor
				};
				// With no SetRow call, the code label sits in row 0.
				Grid.SetColumnSpan(codigo, 2);
				codigo.SetBinding(Label.TextProperty, nameof(Clientes.Id), stringFormat: "Cód. {0}");
				grid.Children.Add(codigo);

				var fantasia = new Label
				{
					FontSize = 18,
					TextColor = Color.Black,
					FontAttributes = FontAttributes.Bold
				};
				Grid.SetRow(fantasia, 1);
				Grid.SetColumnSpan(fantasia, 2);
				fantasia.SetBinding(Label.TextProperty, nameof(Clientes.Fantasia));
				grid.Children.Add(fantasia);

				var nome = new Label
				{
					FontSize = 15,
					TextColor = textColor
				};
				Grid.SetRow(nome, 2);
				Grid.SetColumnSpan(nome, 2);
				nome.SetBinding(Label.TextProperty, nameof(Clientes.Nome));
				grid.Children.Add(nome);

				var endereco = new Label
				{
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(endereco, 3);
				// In rows 3 to 5, column 0 holds a left-aligned value and column 1 holds one
				// aligned to the end, so each row reads as a pair.
				Grid.SetColumn(endereco, 0);
				endereco.SetBinding(Label.TextProperty, nameof(Clientes.Endereco));
				grid.Children.Add(endereco);

				var numero = new Label
				{
					FontSize = 12,
					TextColor = textColor,
					HorizontalTextAlignment = TextAlignment.End
				};
				Grid.SetRow(numero, 3);
				Grid.SetColumn(numero, 1);
				numero.SetBinding(Label.TextProperty, nameof(Clientes.Numero), stringFormat: " N° {0}");
				grid.Children.Add(numero);

				var bairro = new Label
				{
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(bairro, 4);
				Grid.SetColumn(bairro, 0);
				bairro.SetBinding(Label.TextProperty, nameof(Clientes.Bairro));
				grid.Children.Add(bairro);

				var cidade = new Label
				{
					FontSize = 12,
					TextColor = textColor,
					HorizontalTextAlignment = TextAlignment.End
				};
				Grid.SetRow(cidade, 4);
				Grid.SetColumn(cidade, 1);
				cidade.SetBinding(Label.TextProperty, nameof(Clientes.NomeCidade));
				grid.Children.Add(cidade);

				var telefone = new Label
				{
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(telefone, 5);
				Grid.SetColumn(telefone, 0);
				telefone.SetBinding(Label.TextProperty, nameof(Clientes.Telefone));
				grid.Children.Add(telefone);

				var comprador = new Label
				{
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(comprador, 5);
				Grid.SetColumn(comprador, 1);
				comprador.SetBinding(Label.TextProperty, nameof(Clientes.Comprador));
				grid.Children.Add(comprador);

				var cnpj = new Label
				{
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(cnpj, 6);
				Grid.SetColumnSpan(cnpj, 2);
				cnpj.SetBinding(Label.TextProperty, nameof(Clientes.Cnpj), stringFormat: " CNPJ: {0}");
				// The CNPJ and CPF labels share row 6 and both show the same Cnpj value. Their
				// visibility depends on Cnpj.Length compared with the "ComparingValue" resource,
				// using Greater here and SmallerOrEqual below. Since the two tests are
				// complements, one label or the other is visible for any given length.
				cnpj.SetBinding(VisualElement.IsVisibleProperty, "Cnpj.Length", converter: new CompareConverter
				{
					ComparisonOperator = CompareConverter.OperatorType.Greater,
					ComparingValue = (IComparable)FindResource("ComparingValue")
				});
				grid.Children.Add(cnpj);

				var cpf = new Label
				{
					FontSize = 12,
					TextColor = textColor
				};
				Grid.SetRow(cpf, 6);
				Grid.SetColumnSpan(cpf, 2);
				// Unlike the CNPJ format, this format has no leading space.
				cpf.SetBinding(Label.TextProperty, nameof(Clientes.Cnpj), stringFormat: "CPF: {0}");
				cpf.SetBinding(VisualElement.IsVisibleProperty, "Cnpj.Length", converter: new CompareConverter
				{
					ComparisonOperator = CompareConverter.OperatorType.SmallerOrEqual,
					ComparingValue = (IComparable)FindResource("ComparingValue")
				});
				grid.Children.Add(cpf);

				var bloqueado = new Label
				{
					Text = "Cliente esta bloqueado para vendas",
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FontSize = 12,
					TextColor = (Color)FindResource("DangerColor")
				};
				Grid.SetRow(bloqueado, 7);
				Grid.SetColumnSpan(bloqueado, 2);
				// Visible only while IsNegative is true. The text is fixed and not bound.
				bloqueado.SetBinding(VisualElement.IsVisibleProperty, nameof(Clientes.IsNegative));
				grid.Children.Add(bloqueado);

				var comprouNoMes = new Frame
				{
					HasShadow = false,
					Padding = 0,
					Margin = new Thickness(5),
					Background = new SolidColorBrush(Color.Green),
					Content = new Label
					{
						Text = "Cliente comprou nesse mês",
						TextColor = Color.WhiteSmoke,
						HorizontalTextAlignment = TextAlignment.Center,
						VerticalTextAlignment = TextAlignment.Center
					}
				};
				Grid.SetRow(comprouNoMes, 8);
				Grid.SetColumnSpan(comprouNoMes, 2);
				// A green banner in row 8 that shows only when IsOrderInMonth is true.
				comprouNoMes.SetBinding(VisualElement.IsVisibleProperty, nameof(Clientes.IsOrderInMonth));
				grid.Children.Add(comprouNoMes);

				var separador = new BoxView
				{
					HeightRequest = 1,
					BackgroundColor = Color.FromRgb(172, 172, 172),
					HorizontalOptions = LayoutOptions.FillAndExpand
				};
				Grid.SetRow(separador, 9);
				Grid.SetColumnSpan(separador, 2);
				grid.Children.Add(separador);

				var maisInformacao = new Button
				{
					Text = "Mais Informações",
					TextColor = textColor,
					Background = new SolidColorBrush(Color.Transparent),
					HorizontalOptions = LayoutOptions.StartAndExpand,
					FontSize = 10,
					Padding = 0,
					ImageSource = CreateIcon("\uEF4E")
				};
				Grid.SetRow(maisInformacao, 10);
				Grid.SetColumn(maisInformacao, 0);
				// The "." path passes the whole bound client object to the command.
				maisInformacao.SetBinding(Button.CommandParameterProperty, ".");
				// The command is taken from the BindingContext of the element named "Context", not
				// from the client item. That lets one command serve every card.
				maisInformacao.SetBinding(Button.CommandProperty, new Binding("BindingContext.MaisInformacaoCommand", source: FindReference("Context")));
				grid.Children.Add(maisInformacao);

				var ultimosPedidos = new Button
				{
					Text = "Ultimos pedidos",
					TextColor = textColor,
					Background = new SolidColorBrush(Color.Transparent),
					HorizontalOptions = LayoutOptions.EndAndExpand,
					FontSize = 10,
					ImageSource = CreateIcon("\uEFAB")
				};
				Grid.SetRow(ultimosPedidos, 10);
				Grid.SetColumn(ultimosPedidos, 1);
				ultimosPedidos.SetBinding(Button.CommandParameterProperty, ".");
				// Same pattern as the button above, using the UltimosPedidosCommand of the same
				// element.
				ultimosPedidos.SetBinding(Button.CommandProperty, new Binding("BindingContext.UltimosPedidosCommand", source: FindReference("Context")));
				grid.Children.Add(ultimosPedidos);

				var frame = new Frame
				{
					Padding = 12,
					BackgroundColor = Color.White,
					Content = grid
				};
				VisualStateManager.GetVisualStateGroups(frame).Add(new VisualStateGroup
				{
					Name = "CommonStates",
					States =
					{
						new VisualState
						{
							// Normal has no setters. Moving to it removes the Selected setter, so
							// the frame's White background comes back.
							Name = "Normal"
						},
						new VisualState
						{
							Name = "Selected",
							Setters =
							{
								new Setter { Property = VisualElement.BackgroundColorProperty, Value = Color.Transparent }
							}
						}
					}
				});

				// The 5/3 padding leaves a gap between cards in the list.
				return new ContentView
				{
					Padding = new Thickness(5, 3, 5, 3),
					Content = frame
				};
			}

			/// <summary>
			/// Builds an icon of size 28 for a button. The colour is read once from the
			/// "DefaultColor" resource. The font family is set as a dynamic resource keyed
			/// "IcoFont", so it follows later changes to that resource.
			/// </summary>
			private FontImageSource CreateIcon(string glyph)
			{
				var icon = new FontImageSource
				{
					Glyph = glyph,
					Size = 28,
					Color = (Color)FindResource("DefaultColor")
				};
				icon.SetDynamicResource(FontImageSource.FontFamilyProperty, "IcoFont");
				return icon;
			}

			private object FindResource(string key)
			{
				// Elements are checked in parentValues order, and the first one whose Resources
				// holds the key wins. Items that are not VisualElements are skipped.
				foreach (var element in parentValues.OfType<VisualElement>())
				{
					if (element.Resources.TryGetValue(key, out var value))
						return value;
				}

				// Used only when no element has the key. The ResourceDictionary indexer throws
				// KeyNotFoundException if the application resources lack the key as well.
				return Application.Current.Resources[key];
			}

			private object FindReference(string name)
			{
				// Looks for the name in the name scope of each BindableObject in parentValues, in
				// order, skipping objects without a scope. It returns the first match, or null if
				// no scope knows the name.
				return parentValues
					.OfType<BindableObject>()
					.Select(NameScope.GetNameScope)
					.Where(scope => scope != null)
					.Select(scope => scope.FindByName(name))
					.FirstOrDefault(found => found != null);
			}
		}
	}
}
