/*
 * Code-behind for a page that starts in a waiting state, switches control visibility through one
 * helper, and closes the topmost popup on each appearance.
 */
using Rg.Plugins.Popup.Services;
using System;
using Xamarin.Forms;

namespace VelmeLia.Views
{
    public partial class FechamentoQrCodePage : ContentPage
    {
        public FechamentoQrCodePage()
        {
            InitializeComponent();
            // Starts in the waiting state: the spinner and start message show, and the result
            // frame and messages stay hidden.
            VisibleResult(false);
        }

        private void VisibleResult(bool visible)
        {
            // The spinner and start message are always set to the opposite of the result controls,
            // so only one group shows at a time.
            RemoveSpinner.IsVisible = LblStartMessage.IsVisible = visible == false;
            Frm.IsVisible = LblResultMessage.IsVisible = LblMsgItem1.IsVisible = visible;
        }

        [Obsolete]
        protected override void OnAppearing()
        {
            PopupNavigation.PopAsync();
            base.OnAppearing();
        }
    }
}
