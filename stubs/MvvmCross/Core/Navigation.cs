// Stand-in for MvvmCross 5 (MvvmCross.Core.ViewModels, MvvmCross.Core.Views): bundles of string
// values, view model requests, presentation hints and the view presenter contract.
using System;
using System.Collections.Generic;

namespace MvvmCross.Core.ViewModels
{
    public interface IMvxBundle
    {
        IDictionary<string, string> Data { get; }
    }

    public class MvxBundle : IMvxBundle
    {
        public MvxBundle() : this(null)
        {
        }

        public MvxBundle(IDictionary<string, string> data)
        {
            Data = data == null ? new Dictionary<string, string>() : new Dictionary<string, string>(data);
        }

        public IDictionary<string, string> Data { get; }
    }

    public class MvxRequestedBy
    {
        public static readonly MvxRequestedBy Unknown = new MvxRequestedBy();
    }

    public class MvxViewModelRequest
    {
        public MvxViewModelRequest()
        {
        }

        public MvxViewModelRequest(Type viewModelType, IMvxBundle parameterBundle, IMvxBundle presentationBundle, MvxRequestedBy requestedBy)
        {
            ViewModelType = viewModelType;
            ParameterValues = parameterBundle?.Data;
            PresentationValues = presentationBundle?.Data;
            RequestedBy = requestedBy;
        }

        public Type ViewModelType { get; set; }

        public IDictionary<string, string> ParameterValues { get; set; }

        public IDictionary<string, string> PresentationValues { get; set; }

        public MvxRequestedBy RequestedBy { get; set; }
    }

    public abstract class MvxPresentationHint
    {
        protected MvxPresentationHint()
        {
        }
    }

    /// <summary>Asks the presenter to close the view of the given view model.</summary>
    public class MvxClosePresentationHint : MvxPresentationHint
    {
        public MvxClosePresentationHint(IMvxViewModel viewModelToClose)
        {
            ViewModelToClose = viewModelToClose;
        }

        public IMvxViewModel ViewModelToClose { get; }
    }
}

namespace MvvmCross.Core.Views
{
    using MvvmCross.Core.ViewModels;

    public interface IMvxViewPresenter
    {
        void Show(MvxViewModelRequest request);

        void ChangePresentation(MvxPresentationHint hint);
    }
}
