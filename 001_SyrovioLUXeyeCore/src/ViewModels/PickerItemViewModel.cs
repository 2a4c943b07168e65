/*
 * Wraps any object as a picker entry, displayed by a given label or, without one, by the object's
 * own text.
 */
namespace Syrovio.LUXeye.Core.ViewModels
{
    public class PickerItemViewModel
    {
        private readonly string _stringRepresentation;

        public PickerItemViewModel(object data, string stringRepresentation)
        {
            _stringRepresentation = stringRepresentation;

            Data = data;
        }

        public object Data { get; set; }

        public override string ToString()
        {
            // With both the label and Data null, the result is null.
            return _stringRepresentation ?? Data?.ToString();
        }
    }
}
