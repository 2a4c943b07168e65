/*
 * Presentation hint that carries the type of the view model whose modal should be closed, so a
 * presenter can act on it.
 */
using System;
using Acr.UserDialogs;
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.ViewPresenter
{
    public class CloseModalPresentationHint : MvxPresentationHint
    {
        public CloseModalPresentationHint(Type viewModelToCloseType)
        {
            ViewModelToCloseType = viewModelToCloseType;
        }

        public Type ViewModelToCloseType { get; private set; }

    }
}
