/*
 * Describes one menu entry, with title, icon and action, and wraps the action in a new Command on
 * each read.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.ViewModels
{
    public class MenuItemViewModel
    {
        public string Title { get; set; }

        public string IconSource { get; set; }

        public Action Action { get; set; }

        public ICommand ActionCommand => new Command(Action);
    }
}
