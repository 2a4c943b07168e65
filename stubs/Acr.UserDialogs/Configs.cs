// Stand-in for Acr.UserDialogs: the config, result and enum types the app fills and reads.
using System;
using System.Collections.Generic;

namespace Acr.UserDialogs
{
    /// <summary>
    /// This enum has three input kinds; the library's InputType has further kinds, such as numeric
    /// and email input.
    /// </summary>
    public enum InputType
    {
        Default,
        Name,
        Password
    }

    /// <summary>
    /// The library's MaskType also has Clear and Gradient.
    /// </summary>
    public enum MaskType
    {
        None,
        Black
    }

    /// <summary>
    /// OkText and CancelText start null here, while the library's ConfirmConfig starts them at its
    /// default OK and Cancel texts.
    /// </summary>
    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
    }

    public class PromptConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string Text { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }
        public string Placeholder { get; set; }
        public InputType InputType { get; set; }
        /// <summary>Called with the result when the prompt closes.</summary>
        public Action<PromptResult> OnAction { get; set; }
    }

    public class PromptResult
    {
        public PromptResult(bool ok, string text)
        {
            Ok = ok;
            Text = text;
        }

        public bool Ok { get; }
        public string Text { get; }
    }

    public class ActionSheetOption
    {
        public ActionSheetOption(string text, Action action = null)
        {
            Text = text;
            Action = action;
        }

        public string Text { get; set; }
        public Action Action { get; set; }
    }

    public class ActionSheetConfig
    {
        public string Title { get; set; }
        public IList<ActionSheetOption> Options { get; set; } = new List<ActionSheetOption>();
        public ActionSheetOption Cancel { get; set; }
        public ActionSheetOption Destructive { get; set; }
    }

    public class ProgressDialogConfig
    {
        public string Title { get; set; }
        public bool AutoShow { get; set; } = true;
        public bool IsDeterministic { get; set; }
        public string CancelText { get; set; }
        public MaskType? MaskType { get; set; }
        /// <summary>Called when the dialog's cancel button is pressed.</summary>
        public Action OnCancel { get; set; }
    }

    public interface IProgressDialog : IDisposable
    {
        void Show();
    }

    public class DatePromptConfig
    {
        public DateTime? SelectedDate { get; set; }
        public DateTime? MinimumDate { get; set; }
        public DateTime? MaximumDate { get; set; }
    }

    public class DatePromptResult
    {
        public DatePromptResult(bool ok, DateTime selectedDate)
        {
            Ok = ok;
            SelectedDate = selectedDate;
        }

        public bool Ok { get; }
        public DateTime SelectedDate { get; }
    }
}
