// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels): property-change notification.
// PropertyChanged is raised on the UI thread: queued with Device.BeginInvokeOnMainThread when the
// caller is off the main thread and Xamarin.Forms has its platform services, else raised at once.
using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using MvvmCross.Platform.Core;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxNotifyPropertyChanged : INotifyPropertyChanged
    {
        void RaisePropertyChanged<T>(Expression<Func<T>> property);

        void RaisePropertyChanged([CallerMemberName] string whichProperty = "");

        void RaiseAllPropertiesChanged();
    }

    public abstract class MvxNotifyPropertyChanged : IMvxNotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        public void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            RaisePropertyChanged(this.GetPropertyNameFromExpression(property));
        }

        public void RaisePropertyChanged([CallerMemberName] string whichProperty = "")
        {
            Raise(new PropertyChangedEventArgs(whichProperty));
        }

        /// <summary>An empty property name tells listeners that every property may have changed.</summary>
        public virtual void RaiseAllPropertiesChanged()
        {
            Raise(new PropertyChangedEventArgs(string.Empty));
        }

        private void Raise(PropertyChangedEventArgs changedArgs)
        {
            MvxMainThread.Run(() => PropertyChanged?.Invoke(this, changedArgs));
        }
    }
}
