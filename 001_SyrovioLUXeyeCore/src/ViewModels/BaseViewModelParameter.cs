/*
 * Base for navigation parameters, carrying whether the target view opens modally.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public class BaseViewModelParameter
    {
        protected BaseViewModelParameter(bool isModal)
        {
            IsModal = isModal;
        }

        public bool IsModal { get; private set; }
    }
}
