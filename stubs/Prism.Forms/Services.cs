// Stand-in for Prism.Forms (Prism.Services.IPageDialogService): not the real library.
using System;
using System.Threading.Tasks;
using Prism.Common;
using Xamarin.Forms;

namespace Prism.Services
{
    public interface IPageDialogService
    {
        Task DisplayAlertAsync(string title, string message, string cancelButton);

        Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton);

        Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons);
    }

    /// <summary>
    /// Shows the dialogs through Page.DisplayAlert / DisplayActionSheet of the view model's page
    /// (or of the page on screen), so the Forms platform answers them.
    /// </summary>
    public class PageDialogService : IPageDialogService
    {
        readonly Element _element;

        public PageDialogService()
        {
        }

        internal PageDialogService(Element element)
        {
            _element = element;
        }

        public Task DisplayAlertAsync(string title, string message, string cancelButton)
        {
            return TargetPage().DisplayAlert(title, message, cancelButton);
        }

        public Task<bool> DisplayAlertAsync(string title, string message, string acceptButton, string cancelButton)
        {
            return TargetPage().DisplayAlert(title, message, acceptButton, cancelButton);
        }

        public Task<string> DisplayActionSheetAsync(string title, string cancelButton, string destroyButton, params string[] otherButtons)
        {
            return TargetPage().DisplayActionSheet(title, cancelButton, destroyButton, otherButtons);
        }

        Page TargetPage()
        {
            var page = _element == null ? null : PageUtilities.FindPage(_element);
            if (page == null || !PageUtilities.IsShown(page))
            {
                page = PageUtilities.GetCurrentPage(Application.Current) ?? page;
            }
            return page ?? throw new InvalidOperationException("No page is on screen to show the dialog");
        }
    }
}
