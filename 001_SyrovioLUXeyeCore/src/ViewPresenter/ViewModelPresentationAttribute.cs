/*
 * Attribute that tags a class with a ViewModelPresentationType, exposed read-only. No
 * AttributeUsage is given, so the default targets apply.
 */
using System;

namespace Syrovio.LUXeye.Core.ViewPresenter
{
    public class ViewModelPresentationAttribute : Attribute
    {
        public ViewModelPresentationAttribute(ViewModelPresentationType presentationType)
        {
            PresentationType = presentationType;
        }

        public ViewModelPresentationType PresentationType { get; }
    }
}
