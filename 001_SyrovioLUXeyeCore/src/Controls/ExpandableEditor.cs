/*
 * Editor that asks the layout to remeasure it on every text change, so its height follows the
 * content.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class ExpandableEditor : Editor
    {
        public ExpandableEditor()
        {
            TextChanged += this.OnTextChanged_Grow;
        }

        void OnTextChanged_Grow(object sender, TextChangedEventArgs e)
        {
            InvalidateMeasure();
        }
    }
}
