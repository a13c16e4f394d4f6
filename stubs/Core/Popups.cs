// Stand-in for the platform's popups: dialogs, message boxes and toasts over MudBlazor's IDialogService and ISnackbar.
using Microsoft.AspNetCore.Components;
using MudBlazor;
using Velranex.Core.Interfaces.Services;
using Velranex.Core.Models.General.Popup;
using Velranex.Core.Models.Language;
using Velranex.Core.Models.Technical;

namespace Velranex.Core.Models.General.Popup
{
    public enum ToastType
    {
        Success,
        Error
    }

    public enum DialogType
    {
        Ok,
        OkCancel
    }

    public enum PopupDialogResult
    {
        Ok,
        Cancel
    }
}

namespace Velranex.Core.Views.ViewLogic
{
    public class PopupService(IDialogService dialogService, ISnackbar snackbar, ILocalizationService localization)
    {
        /// <summary>Shows the dialog component and waits until it is closed.</summary>
        public async Task<DialogResult?> ShowDialog<T>(string title = "", Dictionary<string, object?>? parameters = null) where T : IComponent
        {
            var dialogParameters = new DialogParameters();
            foreach (var (name, value) in parameters ?? new())
            {
                dialogParameters.Add(name, value);
            }

            var dialog = await dialogService.ShowAsync<T>(title, dialogParameters, new DialogOptions { MaxWidth = MaxWidth.Large, FullWidth = true });
            return await dialog.Result;
        }

        public async Task<PopupDialogResult> ShowMessageDialog<TLanguage>(DialogType type, Func<TLanguage, string> message) where TLanguage : new()
        {
            var cancel = localization.GetString<CoreLanguageModel>(x => x.General.Cancel);
            var answer = await dialogService.ShowMessageBox(string.Empty, localization.GetString(message), "OK",
                cancelText: type == DialogType.OkCancel ? cancel : null);
            return answer == true ? PopupDialogResult.Ok : PopupDialogResult.Cancel;
        }

        public void ShowToast<TLanguage>(ToastType type, Func<TLanguage, string> message) where TLanguage : new() =>
            ShowToast(type, localization.GetString(message));

        public void ShowToast(ToastType type, string message) =>
            snackbar.Add(message, type == ToastType.Success ? Severity.Success : Severity.Error);
    }

    /// <summary>Turns a service response into a success toast, or into an error toast with the response's message.</summary>
    public static class DefaultErrorProvider
    {
        public static void ShowDefaultSuccessMessage(ServiceResponse response, PopupService popupService) =>
            Show(response, popupService, x => x.Popups.SuccessMessage);

        public static void ShowDefaultCreateSuccessMessage(ServiceResponse response, PopupService popupService) =>
            Show(response, popupService, x => x.Popups.CreateSuccessMessage);

        public static void ShowDefaultEditSuccessMessage(ServiceResponse response, PopupService popupService) =>
            Show(response, popupService, x => x.Popups.EditSuccessMessage);

        public static void ShowDefaultDeleteSuccessMessage(ServiceResponse response, PopupService popupService) =>
            Show(response, popupService, x => x.Popups.DeleteSuccessMessage);

        private static void Show(ServiceResponse response, PopupService popupService, Func<CoreLanguageModel, string> success)
        {
            if (response.Success)
            {
                popupService.ShowToast(ToastType.Success, success);
            }
            else
            {
                popupService.ShowToast(ToastType.Error, response.Message ?? string.Empty);
            }
        }
    }
}
