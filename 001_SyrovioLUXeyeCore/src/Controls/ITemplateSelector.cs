/*
 * Maps a runtime type to the Xamarin.Forms DataTemplate used to show it.
 */
using System;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.Controls
{
    public interface ITemplateSelector
    {
        DataTemplate GetTemplate(Type getType);
    }
}
