/*
 * Wraps a Configuration as a selectable list item whose name and description pass straight through
 * to it. The icon path is worked out once, in the constructor, by calling the configuration-type
 * image converter directly with no parameter or culture.
 */
using System;
using Syrovio.LUXeye.Core.Converters;
using Syrovio.LUXeye.Core.Models.Device.Configuration;

namespace Syrovio.LUXeye.Core.ViewModels.ItemViewModels
{
    public class ConfigurationItemViewModel : ListItemViewModel
    {
        public ConfigurationItemViewModel(Configuration configuration, Action<ListItemViewModel> selectItemAction, Action<ListItemViewModel> clickItemAction)
            : base(selectItemAction, clickItemAction)
        {
            Configuration = configuration;

            ItemIconSource = (string)new ConfigurationTypeToImageValueConverter().Convert(Configuration.Type, null, null, null);
        }

        public Configuration Configuration { get; }

        public override string Name => Configuration.Name;

        public override string Description => Configuration.Description;
    }
}
