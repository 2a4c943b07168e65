/*
 * Limits the length of the attached Xamarin.Forms Editor. Any change longer than MaxLength is
 * undone by restoring the previous text, and the text turns red. A MaxLength of zero or less, or
 * the int.MaxValue default, means no limit.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Behaviors
{
    public class EditorBehavior : Behavior<Editor>
    {
        public EditorBehavior()
        {
            MaxLength = int.MaxValue;
        }

        public int MaxLength { get; set; }

        protected override void OnAttachedTo(Editor editor)
        {
            editor.TextChanged += OnEditorTextChanged;
            base.OnAttachedTo(editor);
        }

        protected override void OnDetachingFrom(Editor editor)
        {
            editor.TextChanged -= OnEditorTextChanged;

            base.OnDetachingFrom(editor);
        }

        void OnEditorTextChanged(object sender, TextChangedEventArgs args)
        {
            // Empty or null text skips the check, so TextColor keeps whatever it was before.
            if (string.IsNullOrEmpty(args.NewTextValue))
            {
                return;
            }

            // check if new text length limit is fulfilled
            var editor = (Editor) sender;
            // With MaxLength 5, typing a sixth character gives length 6 > 5, so the old
            // five-character text is restored.
            var isWithinRange = MaxLength == Int32.MaxValue || MaxLength <= 0 || !(args.NewTextValue.Length > MaxLength);
            if (!isWithinRange)
            {
                editor.Text = args.OldTextValue;
            }

            // mark text as red if max length reached
            editor.TextColor = isWithinRange ? Color.Default : Color.Red;
        }
    }
}
