/*
 * Shows a progress dialog on the current activity that a touch outside cannot dismiss, and keeps
 * it in _dialog so Dimiss can close it.
 */
using Android.App;
using Plugin.CurrentActivity;
using VelmeLia.Interfaces;

namespace VelmeLia.Droid.Utils
{
    public class DialogService: IDialog
    {
        AlertDialog _dialog;

        /// <summary>
        /// _dialog is set only by LoadingDialog, which must run first; only the most recent dialog
        /// is dismissed.
        /// </summary>
        public void Dimiss()
        {
            _dialog.Dismiss();
        }

        public void LoadingDialog(string title, string message)
        {
            var loadingDialog = new ProgressDialog(CrossCurrentActivity.Current.Activity);
            loadingDialog.SetCanceledOnTouchOutside(false);
            loadingDialog.SetTitle(title);
            loadingDialog.SetMessage(message);
            _dialog = loadingDialog;
            loadingDialog.Show();
        }
    }
}
