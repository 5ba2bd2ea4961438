/*
 * Holds a single product handed over through navigation so a page can bind to it. Initialize
 * copies the "produto" parameter into Produto, whose setter raises change notification through
 * SetProperty.
 */
using Prism.Commands;
using Prism.Navigation;
using VelmeLia.Database.Collections;
using Xamarin.Forms;

namespace VelmeLia.ViewModels
{
    public class VisualizarProdutoPageViewModel : ViewModelBase
    {
		private Produtos _produto;
		public Produtos Produto
		{
			get => _produto;
			set => SetProperty(ref _produto, value);
		}

        public VisualizarProdutoPageViewModel()
        {
        }

        public override void Initialize(INavigationParameters parameters)
        {
            base.Initialize(parameters);

            // When the parameter is absent or not a Produtos, Produto keeps its current value.
            if (parameters.TryGetValue<Produtos>("produto", out var param))
            {
                this.Produto = param;
            }
        }
    }
}
