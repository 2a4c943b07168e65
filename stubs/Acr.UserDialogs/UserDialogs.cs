// Stand-in for Acr.UserDialogs (UserDialogs.Init/Instance): there is no screen here, so the dialog
// service records every dialog it is asked to show and answers from a queue that a test fills.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public static class UserDialogs
    {
        private static Func<object> _topActivity;

        /// <summary>
        /// Here Instance works before Init and can be swapped by a test; in the library, reading
        /// Instance on Android throws until Init has run.
        /// </summary>
        public static IUserDialogs Instance { get; set; } = new RecordingUserDialogs();

        /// <summary>Takes the factory of the activity dialogs would be shown on.</summary>
        public static void Init(Func<object> topActivity)
        {
            // The factory is only stored, and nothing here reads it; the library's Init builds its
            // Android dialog implementation on this factory.
            _topActivity = topActivity;
        }
    }

    /// <summary>One dialog as it was shown.</summary>
    public class DialogRecord
    {
        public DialogRecord(string kind, string title, string message, IEnumerable<string> buttons = null)
        {
            Kind = kind;
            Title = title;
            Message = message;
            Buttons = (buttons ?? Enumerable.Empty<string>()).Where(b => b != null).ToList();
        }

        /// <summary>Loading, Progress, Error, Success, Toast, Alert, Confirm, Prompt, ActionSheet or DatePrompt.</summary>
        public string Kind { get; }
        public string Title { get; }
        public string Message { get; }
        public IReadOnlyList<string> Buttons { get; }

        public override string ToString()
        {
            var text = Kind + ":";
            if (!string.IsNullOrEmpty(Title)) text += " " + Title;
            if (!string.IsNullOrEmpty(Message)) text += (string.IsNullOrEmpty(Title) ? " " : " - ") + Message;
            if (Buttons.Count > 0) text += " [" + string.Join(" | ", Buttons) + "]";
            return text;
        }
    }

    /// <summary>
    /// Records each dialog in <see cref="Shown"/>. Answers come from <see cref="Enqueue"/> in order:
    /// a bool for a confirm, a string for a prompt (null cancels it), the text of the chosen button
    /// for an action sheet (null cancels it), a DateTime for a date prompt (null cancels it). With
    /// nothing queued every question is answered as a cancel. One loading indicator is visible at a
    /// time; showing another replaces it.
    /// </summary>
    public class RecordingUserDialogs : IUserDialogs
    {
        private readonly object _lock = new object();
        private readonly List<DialogRecord> _shown = new List<DialogRecord>();
        private readonly Queue<object> _answers = new Queue<object>();
        private LoadingDialog _loading;

        public IReadOnlyList<DialogRecord> Shown
        {
            get { lock (_lock) return _shown.ToList(); }
        }

        public void Enqueue(object answer)
        {
            lock (_lock) _answers.Enqueue(answer);
        }

        /// <summary>Title of the visible loading indicator, null when none is shown.</summary>
        public string LoadingTitle
        {
            get { lock (_lock) return _loading?.Title; }
        }

        public bool IsLoading
        {
            get { lock (_lock) return _loading != null; }
        }

        /// <summary>Presses the cancel button of the visible loading or progress dialog.</summary>
        public void PressCancel()
        {
            LoadingDialog loading;
            lock (_lock) loading = _loading;
            loading?.OnCancel?.Invoke();
        }

        private void Record(string kind, string title, string message, IEnumerable<string> buttons = null)
        {
            lock (_lock) _shown.Add(new DialogRecord(kind, title, message, buttons));
        }

        private bool TryTakeAnswer<T>(string kind, out T answer)
        {
            object next;
            lock (_lock)
            {
                if (_answers.Count == 0)
                {
                    answer = default(T);
                    return false;
                }
                next = _answers.Dequeue();
            }
            if (next == null)
            {
                answer = default(T);
                return false;
            }
            if (!(next is T typed))
                throw new InvalidOperationException($"The queued answer '{next}' ({next.GetType().Name}) does not fit a {kind} dialog, which takes a {typeof(T).Name}.");
            answer = typed;
            return true;
        }

        #region Loading

        private class LoadingDialog : IProgressDialog
        {
            private readonly RecordingUserDialogs _owner;

            public LoadingDialog(RecordingUserDialogs owner, string kind, string title, Action onCancel, string cancelText)
            {
                _owner = owner;
                Kind = kind;
                Title = title;
                OnCancel = onCancel;
                CancelText = cancelText;
            }

            public string Kind { get; }
            public string Title { get; }
            public Action OnCancel { get; }
            public string CancelText { get; }

            public void Show()
            {
                lock (_owner._lock)
                {
                    // Showing the same dialog again leaves the record list unchanged.
                    if (_owner._loading == this) return;
                    _owner._loading = this;
                }
                _owner.Record(Kind, Title, null, new[] { CancelText });
            }

            public void Dispose()
            {
                lock (_owner._lock)
                {
                    if (_owner._loading == this) _owner._loading = null;
                }
            }
        }

        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            // maskType is ignored here; no mask is drawn.
            new LoadingDialog(this, "Loading", title, null, null).Show();
        }

        public void HideLoading()
        {
            lock (_lock) _loading = null;
        }

        public IProgressDialog Loading(string title = null, Action onCancel = null, string cancelText = null)
        {
            var dialog = new LoadingDialog(this, "Loading", title, onCancel, cancelText);
            dialog.Show();
            return dialog;
        }

        public IProgressDialog Progress(ProgressDialogConfig config)
        {
            var dialog = new LoadingDialog(this, "Progress", config.Title, config.OnCancel, config.CancelText);
            if (config.AutoShow) dialog.Show();
            return dialog;
        }

        #endregion

        #region Notices

        private class Nothing : IDisposable
        {
            public void Dispose()
            {
            }
        }

        /// <summary>
        /// The timeout is ignored: the notice is only recorded and never expires.
        /// </summary>
        public void ShowError(string message, int timeoutMillis = 2000)
        {
            Record("Error", null, message);
        }

        public void ShowSuccess(string message, int timeoutMillis = 2000)
        {
            Record("Success", null, message);
        }

        public IDisposable Toast(string title)
        {
            Record("Toast", title, null);
            return new Nothing();
        }

        public IDisposable Alert(string message, string title = null, string okText = null)
        {
            Record("Alert", title, message, new[] { okText });
            return new Nothing();
        }

        public Task AlertAsync(string message, string title = null, string okText = null)
        {
            Alert(message, title, okText);
            return Task.CompletedTask;
        }

        #endregion

        #region Questions

        public Task<bool> ConfirmAsync(string message, string title = null, string okText = null, string cancelText = null)
        {
            Record("Confirm", title, message, new[] { okText, cancelText });
            // The task is already complete when it is returned, unlike the library's, which waits
            // for a button. A queued false and a cancel both give false.
            return Task.FromResult(TryTakeAnswer("Confirm", out bool ok) && ok);
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            return ConfirmAsync(config.Message, config.Title, config.OkText, config.CancelText);
        }

        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            Record("Prompt", config.Title, config.Message, new[] { config.OkText, config.CancelText });
            var result = TryTakeAnswer("Prompt", out string text)
                ? new PromptResult(true, text)
                : new PromptResult(false, null);
            // OnAction runs on the caller's thread before the task is returned.
            config.OnAction?.Invoke(result);
            return Task.FromResult(result);
        }

        public Task<PromptResult> PromptAsync(string message, string title = null, string okText = null, string cancelText = null, string placeholder = "", InputType inputType = InputType.Default)
        {
            return PromptAsync(new PromptConfig
            {
                Message = message,
                Title = title,
                OkText = okText,
                CancelText = cancelText,
                Placeholder = placeholder,
                InputType = inputType
            });
        }

        public IDisposable ActionSheet(ActionSheetConfig config)
        {
            var options = (config.Options ?? new List<ActionSheetOption>()).ToList();
            if (config.Destructive != null) options.Add(config.Destructive);
            if (config.Cancel != null) options.Add(config.Cancel);
            Record("ActionSheet", config.Title, null, options.Select(o => o.Text));

            // An answer that matches no option throws here, whereas in the library the user can
            // only pick one of the offered buttons.
            var chosen = TryTakeAnswer("ActionSheet", out string text)
                ? options.FirstOrDefault(o => o.Text == text) ?? throw new InvalidOperationException($"The action sheet has no option '{text}'.")
                : config.Cancel;
            chosen?.Action?.Invoke();
            return new Nothing();
        }

        public Task<string> ActionSheetAsync(string title, string cancel, string destructive, CancellationToken? cancelToken = null, params string[] buttons)
        {
            var all = (buttons ?? new string[0]).Concat(new[] { destructive, cancel }).Where(b => b != null).ToList();
            Record("ActionSheet", title, null, all);

            if (!TryTakeAnswer("ActionSheet", out string text))
                return Task.FromResult(cancel);
            if (!all.Contains(text))
                throw new InvalidOperationException($"The action sheet has no option '{text}'.");
            return Task.FromResult(text);
        }

        public Task<DatePromptResult> DatePromptAsync(DatePromptConfig config)
        {
            Record("DatePrompt", null, config.SelectedDate?.ToString("yyyy-MM-dd"));
            // The task is complete at once; a cancel hands back the preselected date, or
            // default(DateTime) when no date was set.
            return Task.FromResult(TryTakeAnswer("DatePrompt", out DateTime date)
                ? new DatePromptResult(true, date)
                : new DatePromptResult(false, config.SelectedDate ?? default(DateTime)));
        }

        #endregion
    }
}
