/*
 * Label preset to show a bold red asterisk, centred vertically within its row.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public class Star : Label
    {
        public Star()
        {
            Text = "*";
            TextColor = Color.Red;
            FontAttributes = FontAttributes.Bold;
            VerticalOptions = LayoutOptions.Center;
        }
    }
}
