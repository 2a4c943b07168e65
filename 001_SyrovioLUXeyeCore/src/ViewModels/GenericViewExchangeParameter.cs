/*
 * Carries a title, a payload of type T and a ReturnState between views.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public class GenericViewExchangeParameter<T>
    {
        public string Title { get; set; }
        public T Data { get; set; }
        public ReturnState ReturnState { get; set; }
    }
}
