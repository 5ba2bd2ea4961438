/*
 * Reports errors both to the user and to App Center: Error first shows a modal alert with the
 * message and waits for it to close, then records the exception with Crashes.TrackError.
 */
using Acr.UserDialogs;
using Microsoft.AppCenter.Crashes;
using System;
using System.Threading.Tasks;

namespace VelmeLia.Services
{
    public class ErrorService
    {
        private IUserDialogs _dialogService;

        public ErrorService(IUserDialogs dialogService)
        {
            _dialogService = dialogService;
        }

        public async Task PopupError(string msgError)
        {
            await _dialogService.AlertAsync(msgError, "Erro", "Fechar");
        }

        public async Task Error(string message, Exception errorException)
        {
            await PopupError(message);
            Crashes.TrackError(errorException);
        }
    }
}
