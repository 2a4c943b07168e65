/*
 * Does the same for an Entry as the editor behavior does for an Editor. A new text longer than
 * MaxLength is replaced with the old text and shown in red, unless MaxLength is zero or less or
 * still int.MaxValue.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Behaviors
{
    public class EntryBehavior : Behavior<Entry>
    {
        public EntryBehavior()
        {
            MaxLength = Int32.MaxValue;
        }

        public int MaxLength {get; set;}

        protected override void OnAttachedTo(Entry entry)
        {
            entry.TextChanged += OnEntryTextChanged;
            base.OnAttachedTo(entry);
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= OnEntryTextChanged;

            base.OnDetachingFrom(entry);
        }

        void OnEntryTextChanged(object sender, TextChangedEventArgs args)
        {
            if (String.IsNullOrEmpty(args.NewTextValue))
            {
                return;
            }

            // check if new text length limit is fulfilled
            var entry = (Entry) sender;
            // With MaxLength 3, pasting "abcd" gives 4 > 3, so the text goes back to the old
            // value; "abc" passes and resets the color.
            var isWithinRange = MaxLength == Int32.MaxValue || MaxLength <= 0 || !(args.NewTextValue.Length > MaxLength);
            if (!isWithinRange)
            {
                entry.Text = args.OldTextValue;
            }

            // mark text as red if max length reached
            entry.TextColor = isWithinRange ? Color.Default : Color.Red;
        }
    }
}
