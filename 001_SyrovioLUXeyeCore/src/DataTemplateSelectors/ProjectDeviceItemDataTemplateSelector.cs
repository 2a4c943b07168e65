/*
 * Chooses the row template for project device lists from the selector's own IsModifiable flag,
 * ignoring the item, so every row in one list gets the same template.
 */
using Xamarin.Forms;

namespace Syrovio.LUXeye.Core.DataTemplateSelectors
{
    public class ProjectDeviceItemDataTemplateSelector : DataTemplateSelector
    {
        public bool IsModifiable { get; set; }
        protected override DataTemplate OnSelectTemplate(object item, BindableObject container)
        {
            if (!IsModifiable)
            {
                return ReadModeTemplate;
            }

            return EditModeTemplate;
        }

        public DataTemplate EditModeTemplate { get; set; }
        public DataTemplate ReadModeTemplate { get; set; }
    }
}
