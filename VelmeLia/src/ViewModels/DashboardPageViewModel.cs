/*
 * Dashboard view model that only keeps the injected orders service; it declares no commands,
 * properties or navigation handling.
 */
using VelmeLia.Core.Services;

namespace VelmeLia.ViewModels
{
    public class DashboardPageViewModel : ViewModelBase
    {
        #region SERVICES
        private PedidosService _pedidosService;
        #endregion

        public DashboardPageViewModel(
            PedidosService pedidosService)
        {
            _pedidosService = pedidosService;
        }
    }
}
