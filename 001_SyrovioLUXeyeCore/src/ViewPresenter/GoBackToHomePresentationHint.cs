/*
 * Presentation hint with no data; a presenter can tell it apart only by its type.
 */
using MvvmCross.Core.ViewModels;

namespace Syrovio.LUXeye.Core.ViewPresenter
{
    public class GoBackToHomePresentationHint : MvxPresentationHint
    {
        public GoBackToHomePresentationHint() : base()
        {
        }
    }
}
