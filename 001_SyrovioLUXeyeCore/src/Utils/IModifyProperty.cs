/*
 * An object that raises property-change notifications for both MvvmCross and .NET and also reports
 * whether it has been modified.
 */
using MvvmCross.Core.ViewModels;
using System.ComponentModel;

namespace Syrovio.LUXeye.Core.Utils
{
    public interface IModifyProperty : IMvxNotifyPropertyChanged, INotifyPropertyChanged
    {
        bool IsModified { get; }
    }
}
