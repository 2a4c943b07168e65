// Stand-in for Acr.UserDialogs: the dialog service interface with the call shapes the app uses.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This interface has fewer members than the library's interface. Unlike the library's, most
    /// Async calls here take no CancellationToken.
    /// </summary>
    public interface IUserDialogs
    {
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null);
        IProgressDialog Progress(ProgressDialogConfig config);

        void ShowError(string message, int timeoutMillis = 2000);
        void ShowSuccess(string message, int timeoutMillis = 2000);
        IDisposable Toast(string title);

        IDisposable Alert(string message, string title = null, string okText = null);
        Task AlertAsync(string message, string title = null, string okText = null);

        Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null);
        Task<bool> ConfirmAsync(ConfirmConfig config);

        Task<PromptResult> PromptAsync(PromptConfig config);
        Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default);

        IDisposable ActionSheet(ActionSheetConfig config);
        Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons);

        Task<DatePromptResult> DatePromptAsync(DatePromptConfig config);
    }
}
